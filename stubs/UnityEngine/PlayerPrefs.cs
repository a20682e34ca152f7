// Stand-in for Unity's engine (UnityEngine.PlayerPrefs): a key-value store kept in a JSON file under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		// Each key holds one value, an int, a float or a string, as in Unity.
		static Dictionary<string, object> values;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath ?? ".", "PlayerPrefs.json"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				if (values == null || loadedFrom != FilePath) Load();
				return values;
			}
		}

		static void Load()
		{
			values = new Dictionary<string, object>();
			loadedFrom = FilePath;
			if (!File.Exists(loadedFrom)) return;
			using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(loadedFrom));
			foreach (JsonProperty p in doc.RootElement.EnumerateObject())
			{
				JsonElement v = p.Value[1];
				switch (p.Value[0].GetString())
				{
					case "int": values[p.Name] = v.GetInt32(); break;
					case "float": values[p.Name] = v.GetSingle(); break;
					default: values[p.Name] = v.GetString(); break;
				}
			}
		}

		// Host API (stand-in only): forget what is in memory so the next call reads the file, as a new process would.
		public static void Reload() { values = null; }

		public static void Save()
		{
			var file = new Dictionary<string, object[]>();
			foreach (var kv in Values)
				file[kv.Key] = new object[] { kv.Value is int ? "int" : kv.Value is float ? "float" : "string", kv.Value };
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
			File.WriteAllText(FilePath, JsonSerializer.Serialize(file));
		}

		static void Set(string key, object value) { Values[key] = value; Save(); }
		static T Get<T>(string key, T defaultValue) { return Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue; }

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }
	}
}
