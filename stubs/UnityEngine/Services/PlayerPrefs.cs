// Stand-in for the Unity engine's PlayerPrefs: not Unity; the keys are kept in playerprefs.json in EngineHost.DataFolder.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		// Dropped by EngineHost.Reset, as a new process starts without it.
		internal static Dictionary<string, object> prefs;
		static string loadedFrom;

		static Dictionary<string, object> Prefs
		{
			get
			{
				string file = Path.Combine(EngineHost.DataFolder, "playerprefs.json");
				if (prefs == null || loadedFrom != file)
				{
					prefs = new Dictionary<string, object>();
					loadedFrom = file;
					if (File.Exists(file))
						foreach (KeyValuePair<string, JsonElement> kv in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)))
							prefs[kv.Key] = kv.Value.ValueKind == JsonValueKind.Number ? kv.Value.GetInt32() : kv.Value.GetString();
				}
				return prefs;
			}
		}

		/// <summary>
		/// Each set rewrites the whole file at once, while Unity keeps changes in memory until
		/// PlayerPrefs.Save or a normal quit writes them.
		/// </summary>
		static void Set(string key, object value)
		{
			Prefs[key] = value;
			File.WriteAllText(loadedFrom, JsonSerializer.Serialize(prefs));
		}

		public static string GetString(string key, string defaultValue = "") { object v; return Prefs.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
		public static void SetString(string key, string value) { Set(key, value); }
		public static int GetInt(string key, int defaultValue = 0) { object v; return Prefs.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
	}
}
