// Stand-in for the game engine (UnityEngine): PlayerPrefs, kept in memory and written by Save() (and on quit) to
// playerprefs.json in Headless.PlayerPrefsFolder.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store store;

        static string FilePath { get { return Path.Combine(Headless.PlayerPrefsFolder, "playerprefs.json"); } }

        static Store Data
        {
            get
            {
                if (store == null)
                {
                    string path = FilePath;
                    store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : new Store();
                }
                return store;
            }
        }

        // Forgets what was not saved; the file is read again on next use.
        internal static void Reload() { store = null; }

        static void Remove(string key)
        {
            Data.ints.Remove(key);
            Data.floats.Remove(key);
            Data.strings.Remove(key);
        }

        public static void SetInt(string key, int value) { Remove(key); Data.ints[key] = value; }
        public static void SetFloat(string key, float value) { Remove(key); Data.floats[key] = value; }
        public static void SetString(string key, string value) { Remove(key); Data.strings[key] = value; }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Data.ints.TryGetValue(key, out int v) ? v : defaultValue; }
        /// <summary>
        /// GetFloat has only the overload with a default value here; Unity also offers
        /// GetFloat(key), which returns 0 for a missing key.
        /// </summary>
        public static float GetFloat(string key, float defaultValue) { return Data.floats.TryGetValue(key, out float v) ? v : defaultValue; }
        public static string GetString(string key) { return GetString(key, string.Empty); }
        public static string GetString(string key, string defaultValue) { return Data.strings.TryGetValue(key, out string v) ? v : defaultValue; }

        public static bool HasKey(string key) { return Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key); }

        public static void DeleteKey(string key) { Remove(key); }

        public static void DeleteAll() { store = new Store(); }

        public static void Save()
        {
            if (store == null) return;
            File.WriteAllText(FilePath, JsonSerializer.Serialize(store));
        }
    }
}
