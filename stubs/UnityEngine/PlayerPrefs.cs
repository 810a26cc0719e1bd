// Stand-in for UnityEngine.PlayerPrefs: strings, ints and floats in a small JSON file (EngineHost.PlayerPrefsFile).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static string loadedFrom;

		/// <summary>
		/// Prefs load lazily from the JSON file named by EngineHost.PlayerPrefsFile and reload
		/// whenever that path changes, dropping any unsaved values.
		/// </summary>
		static Dictionary<string, object> Values
		{
			get
			{
				var file = EngineHost.PlayerPrefsFile;
				if (values != null && loadedFrom == file) return values;
				values = new Dictionary<string, object>();
				loadedFrom = file;
				if (File.Exists(file))
				{
					using var doc = JsonDocument.Parse(File.ReadAllText(file));
					foreach (var kind in doc.RootElement.EnumerateObject())
						foreach (var p in kind.Value.EnumerateObject())
							values[p.Name] = kind.Name == "i" ? p.Value.GetInt32() : kind.Name == "f" ? p.Value.GetSingle() : (object)p.Value.GetString();
				}
				return values;
			}
		}
		internal static void Forget() { values = null; }

		static T Get<T>(string key, T def) => Values.TryGetValue(key, out var v) && v is T t ? t : def;
		public static string GetString(string key) => Get(key, "");
		public static string GetString(string key, string defaultValue) => Get(key, defaultValue);
		public static int GetInt(string key) => Get(key, 0);
		public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);
		public static float GetFloat(string key) => Get(key, 0f);
		public static float GetFloat(string key, float defaultValue) => Get(key, defaultValue);
		public static void SetString(string key, string value) => Values[key] = value ?? "";
		public static void SetInt(string key, int value) => Values[key] = value;
		public static void SetFloat(string key, float value) => Values[key] = value;
		public static bool HasKey(string key) => Values.ContainsKey(key);
		public static void DeleteKey(string key) => Values.Remove(key);
		public static void DeleteAll() => Values.Clear();

		public static void Save()
		{
			var data = new Dictionary<string, Dictionary<string, object>> { ["s"] = new(), ["i"] = new(), ["f"] = new() };
			foreach (var kv in Values) data[kv.Value is int ? "i" : kv.Value is float ? "f" : "s"][kv.Key] = kv.Value;
			var dir = Path.GetDirectoryName(Path.GetFullPath(loadedFrom));
			Directory.CreateDirectory(dir);
			File.WriteAllText(loadedFrom, JsonSerializer.Serialize(data));
		}
	}
}
