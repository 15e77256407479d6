// Stand-in of the Unity engine: PlayerPrefs, kept in playerprefs.json under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Only int and string values are kept: Unity's GetFloat, SetFloat and DeleteKey have no
	/// counterpart in this stub.
	/// </summary>
	public static class PlayerPrefs
	{
		private sealed class Store
		{
			public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
		}

		private static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions { WriteIndented = true };

		private static Store s_Store;

		private static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

		private static Store Data
		{
			get
			{
				if (s_Store == null)
					s_Store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath), s_Options) : new Store();
				return s_Store;
			}
		}

		public static bool HasKey(string key) => Data.Ints.ContainsKey(key) || Data.Strings.ContainsKey(key);

		public static void DeleteAll() => s_Store = new Store();

		public static int GetInt(string key, int defaultValue = 0)
		{
			return Data.Ints.TryGetValue(key, out int value) ? value : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return Data.Strings.TryGetValue(key, out string value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Data.Strings.Remove(key);
			Data.Ints[key] = value;
		}

		public static void SetString(string key, string value)
		{
			Data.Ints.Remove(key);
			Data.Strings[key] = value;
		}

		public static void Save()
		{
			if (s_Store != null)
				File.WriteAllText(FilePath, JsonSerializer.Serialize(s_Store, s_Options));
		}

		internal static void Unload() => s_Store = null;
	}
}
