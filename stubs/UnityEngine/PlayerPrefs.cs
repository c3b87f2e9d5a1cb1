// Stand-in for Unity's PlayerPrefs: not Unity's code. The values live in a JSON file (setting
// PLAYERPREFS, default playerprefs.json in the working folder), so a second start remembers them
// as a device does. Each value keeps its kind: GetInt or GetFloat of a string gives the default.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values = new Dictionary<string, string>();

		static string FilePath
		{
			get { return Environment.GetEnvironmentVariable("PLAYERPREFS") is string p && p != string.Empty ? p : "playerprefs.json"; }
		}

		internal static void Load()
		{
			values = File.Exists(FilePath)
				? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
				: new Dictionary<string, string>();
		}

		public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(values)); }

		static void Put(string key, string kind, string value) { values[key] = kind + value; Save(); }
		static string Take(string key, string kind)
		{
			return values.TryGetValue(key, out string v) && v.StartsWith(kind) ? v.Substring(kind.Length) : null;
		}

		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteKey(string key) { values.Remove(key); Save(); }

		public static void SetString(string key, string value) { Put(key, "s:", value); }
		public static string GetString(string key) { return GetString(key, string.Empty); }
		public static string GetString(string key, string defaultValue) { return Take(key, "s:") ?? defaultValue; }

		public static void SetInt(string key, int value) { Put(key, "i:", value.ToString(CultureInfo.InvariantCulture)); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			string v = Take(key, "i:");
			return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
		}

		public static void SetFloat(string key, float value) { Put(key, "f:", value.ToString("R", CultureInfo.InvariantCulture)); }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue)
		{
			string v = Take(key, "f:");
			return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
		}
	}
}
