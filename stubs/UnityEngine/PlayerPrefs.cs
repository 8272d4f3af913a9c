// Stand-in for Unity's PlayerPrefs (UnityEngine): key/value settings kept in a file of the player's data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public sealed class PlayerPrefs
	{
		static readonly object s_lock = new object();
		static Dictionary<string, string[]> s_values;
		static string s_file;

		static Dictionary<string, string[]> Values()
		{
			string file = Path.Combine(Player.DataPath, "playerprefs.json");
			if (s_values != null && s_file == file) return s_values;
			s_file = file;
			s_values = new Dictionary<string, string[]>();
			try
			{
				if (File.Exists(file))
					s_values = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(file)) ?? new Dictionary<string, string[]>();
			}
			catch (Exception e)
			{
				Debug.LogWarning("PlayerPrefs: cannot read " + file + ": " + e.Message);
			}
			return s_values;
		}

		static void Write()
		{
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(s_file));
				File.WriteAllText(s_file, JsonSerializer.Serialize(s_values));
			}
			catch (Exception e)
			{
				Debug.LogWarning("PlayerPrefs: cannot write " + s_file + ": " + e.Message);
			}
		}

		static void Set(string key, string type, string value)
		{
			lock (s_lock)
			{
				Values()[key] = new[] { type, value };
				Write();
			}
		}

		static string Get(string key, string type)
		{
			lock (s_lock)
			{
				string[] v;
				if (Values().TryGetValue(key, out v) && v.Length == 2 && v[0] == type) return v[1];
				return null;
			}
		}

		/// <summary>
		/// Every Set call writes the whole file straight away, whereas Unity keeps changes in
		/// memory until Save or application quit.
		/// </summary>
		public static void SetInt(string key, int value) { Set(key, "int", value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Set(key, "float", value.ToString("R", CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, "string", value ?? ""); }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			string v = Get(key, "int");
			int r;
			return v != null && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out r) ? r : defaultValue;
		}

		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue)
		{
			string v = Get(key, "float");
			float r;
			return v != null && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out r) ? r : defaultValue;
		}

		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			return Get(key, "string") ?? defaultValue;
		}

		public static bool HasKey(string key)
		{
			lock (s_lock) return Values().ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			lock (s_lock)
			{
				if (Values().Remove(key)) Write();
			}
		}

		public static void DeleteAll()
		{
			lock (s_lock)
			{
				Values().Clear();
				Write();
			}
		}

		public static void Save()
		{
			lock (s_lock)
			{
				Values();
				Write();
			}
		}
	}
}
