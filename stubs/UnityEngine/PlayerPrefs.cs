// Stand-in for the Unity engine's PlayerPrefs (the engine is not available here): kept in memory and saved
// to the file Engine.prefs_path names, one key a line: kind (i, f or s), key and value split by tabs, with
// \\, \t, \n and \r escaped.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Values stay typed in one dictionary, so a Get of another kind than the Set gives the
	/// default.
	/// </summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_values = new Dictionary<string, object>();

		public static void SetInt(string key, int value) { s_values[key] = value; }
		public static void SetFloat(string key, float value) { s_values[key] = value; }
		public static void SetString(string key, string value) { s_values[key] = value ?? string.Empty; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return get(key, defaultValue); }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return get(key, defaultValue); }
		public static string GetString(string key) { return GetString(key, string.Empty); }
		public static string GetString(string key, string defaultValue) { return get(key, defaultValue); }
		public static bool HasKey(string key) { return s_values.ContainsKey(key); }
		public static void DeleteKey(string key) { s_values.Remove(key); }

		static T get<T>(string key, T otherwise) { object v; return s_values.TryGetValue(key, out v) && v is T ? (T)v : otherwise; }

		public static void Save()
		{
			// Without a path, Save keeps nothing, unlike Unity, which writes to its platform
			// store.
			if (string.IsNullOrEmpty(Engine.prefs_path)) return;
			var text = new StringBuilder();
			foreach (var pair in s_values)
			{
				var v = pair.Value;
				string kind = v is int ? "i" : v is float ? "f" : "s";
				string value = v is float ? ((float)v).ToString("R", CultureInfo.InvariantCulture) : v is int ? ((int)v).ToString(CultureInfo.InvariantCulture) : escape((string)v);
				text.Append(kind).Append('\t').Append(escape(pair.Key)).Append('\t').Append(value).Append('\n');
			}
			File.WriteAllText(Engine.prefs_path, text.ToString());
		}

		/// <summary>Replaces what is held with the file's contents; a missing file leaves nothing.</summary>
		internal static void load(string path)
		{
			s_values.Clear();
			if (string.IsNullOrEmpty(path) || !File.Exists(path)) return;
			foreach (var line in File.ReadAllLines(path))
			{
				var parts = line.Split('\t');
				if (parts.Length != 3) continue;
				string key = unescape(parts[1]);
				if (parts[0] == "i") s_values[key] = int.Parse(parts[2], CultureInfo.InvariantCulture);
				else if (parts[0] == "f") s_values[key] = float.Parse(parts[2], CultureInfo.InvariantCulture);
				else s_values[key] = unescape(parts[2]);
			}
		}

		static string escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

		static string unescape(string s)
		{
			var text = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { text.Append(s[i]); continue; }
				char c = s[++i];
				text.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return text.ToString();
		}
	}
}
