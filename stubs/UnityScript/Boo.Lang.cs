// Stand-in for Unity's script runtime Boo.Lang (RuntimeServices and the generator base classes
// that compiled coroutines derive from): not the runtime's code, only what the scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		/// <summary>Boo truth: null, false, zero and the empty string are false.</summary>
		public static bool ToBool(object value)
		{
			switch (value)
			{
				case null: return false;
				case bool b: return b;
				case string s: return s.Length > 0;
				case IConvertible c when IsNumber(value): return c.ToDouble(CultureInfo.InvariantCulture) != 0;
				default: return true;
			}
		}

		/// <summary>The + of two values where one is text: the texts joined.</summary>
		public static string op_Addition(object lhs, object rhs) { return string.Concat(lhs, rhs); }

		/// <summary>Boo's ==: numbers by value whatever their type, anything else by Equals.</summary>
		public static bool EqualityOperator(object lhs, object rhs)
		{
			if (lhs == null || rhs == null) return lhs == null && rhs == null;
			if (IsNumber(lhs) && IsNumber(rhs))
				return Convert.ToDouble(lhs, CultureInfo.InvariantCulture) == Convert.ToDouble(rhs, CultureInfo.InvariantCulture);
			return lhs.Equals(rhs);
		}

		public static int UnboxInt32(object value) { return Convert.ToInt32(value, CultureInfo.InvariantCulture); }

		public static object Coerce(object value, Type toType)
		{
			if (value == null || toType.IsInstanceOfType(value)) return value;
			if (toType == typeof(string)) return value.ToString();
			return Convert.ChangeType(value, toType, CultureInfo.InvariantCulture);
		}

		static bool IsNumber(object v)
		{
			return v is int || v is long || v is float || v is double || v is decimal || v is short || v is byte || v is uint || v is ulong;
		}
	}
}

namespace Boo.Lang
{
	/// <summary>A compiled generator: each GetEnumerator gives a fresh enumerator.</summary>
	public abstract class GenericGenerator<T> : IEnumerable<T>
	{
		public abstract IEnumerator<T> GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	/// <summary>A compiled generator's state machine: MoveNext switches on _state and yields through Yield.</summary>
	public abstract class GenericGeneratorEnumerator<T> : IEnumerator<T>
	{
		protected int _state;
		protected T _current;

		public T Current { get { return _current; } }
		object IEnumerator.Current { get { return _current; } }
		public abstract bool MoveNext();
		public void Reset() { _state = 0; }
		public void Dispose() { }

		protected bool Yield(int state, T value)
		{
			_state = state;
			_current = value;
			return true;
		}

		protected void YieldDefault(int state)
		{
			_state = state;
			_current = default(T);
		}
	}
}
