// Stand-in for UnityEngine.PlayerPrefs: values kept in a file under Application.persistentDataPath, so a second start sees them.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
		}

		static Store s_Store;
		static string s_Path;

		static Store Data
		{
			get
			{
				string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
				if (s_Store == null || s_Path != path)
				{
					s_Path = path;
					s_Store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : new Store();
				}
				return s_Store;
			}
		}

		static void Write() => File.WriteAllText(s_Path, JsonSerializer.Serialize(s_Store));

		public static void SetInt(string key, int value)
		{
			Data.Ints[key] = value;
			// Writes the file on every set, whereas Unity keeps changes in memory until
			// PlayerPrefs.Save is called or the application quits.
			Write();
		}

		public static int GetInt(string key, int defaultValue = 0) => Data.Ints.TryGetValue(key, out int v) ? v : defaultValue;

		public static void SetString(string key, string value)
		{
			Data.Strings[key] = value;
			Write();
		}

		public static string GetString(string key, string defaultValue = "") => Data.Strings.TryGetValue(key, out string v) ? v : defaultValue;

		public static bool HasKey(string key) => Data.Ints.ContainsKey(key) || Data.Strings.ContainsKey(key);
	}
}
