// Stand-in for Unity's script runtime UnityScript.Lang (UnityBuiltins, Array,
// UnityRuntimeServices): not the runtime's code, only what the scripts call.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace UnityScript.Lang
{
	public static class UnityBuiltins
	{
		public static float parseFloat(string value) { return float.Parse(value, CultureInfo.InvariantCulture); }
		public static int parseInt(string value) { return int.Parse(value, CultureInfo.InvariantCulture); }
	}

	/// <summary>UnityScript's untyped list.</summary>
	public class Array : IEnumerable
	{
		readonly List<object> items;
		public Array() { items = new List<object>(); }
		public Array(params object[] items) { this.items = new List<object>(items); }
		public object this[int index] { get { return items[index]; } set { items[index] = value; } }
		public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
	}

	public static class UnityRuntimeServices
	{
		/// <summary>An enumerator over the value's items; nothing to walk for null.</summary>
		public static IEnumerator GetEnumerator(object obj)
		{
			return obj is IEnumerable e ? e.GetEnumerator() : new object[0].GetEnumerator();
		}
	}
}
