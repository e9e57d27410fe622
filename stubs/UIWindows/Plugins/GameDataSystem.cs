// Stand-in for the window framework (UnityEngine.UI.Windows): game data (tuning values by key, with defaults).
//
// Data source: the GameDataSettings asset at Resources "MW2.Modules/GameData/GameDataSettings" (keys and
// their values, the data version id, the server url: a format string whose {0} UsersManager replaces with
// the host). GameDataManager sets the version, then calls TryToLoadCache, which fills the asset from the
// cache when there is one: a CSV file at Application.persistentDataPath/UIWindows/GameData.csv with a
// "version,<id>" row, then "<key>,<value>" rows (invariant numbers). Get/HasKey read the keys; the game's
// GD* fields read their key and fall back to their own default value.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine.UI.Windows.Plugins.Services;

namespace UnityEngine.UI.Windows.Plugins.GameData {

    public class GameDataSettings : ServiceSettings {

        public string url = string.Empty;
        public int versionId;
        public string[] keys = new string[0];
        public float[] values = new float[0];

    }

    public class GameDataSystem : ServiceManager<GameDataSystem> {

        private static bool isReady;
        private static Version version;
        private static Dictionary<string, float> data;

        protected override ServiceSettings LoadSettings(string path) {

            return WindowSystemResources.Load<GameDataSettings>(path);

        }

        public static GameDataSettings GetSettings() {

            return GetInstance().settings as GameDataSettings;

        }

        /// <summary>The game's version (kept; the data version is GetCurrentVersionId).</summary>
        public static void SetVersion(Version version) {

            GameDataSystem.version = version;

        }

        public static int GetCurrentVersionId() {

            var settings = GetSettings();
            return (settings != null ? settings.versionId : 0);

        }

        public static bool IsReady() {

            return isReady;

        }

        /// <summary>Fills the settings from the cached CSV (when there is one); the system is ready after.</summary>
        public static void TryToLoadCache() {

            var path = Path.Combine(Application.persistentDataPath, "UIWindows", "GameData.csv");
            var settings = GetSettings();
            if (settings != null && File.Exists(path) == true) {

                var keys = new List<string>();
                var values = new List<float>();
                foreach (var line in File.ReadAllLines(path)) {

                    var parts = line.Split(',');
                    float value;
                    if (parts.Length < 2 || float.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value) == false) continue;
                    if (parts[0].Trim() == "version") {

                        settings.versionId = (int)value;

                    } else {

                        keys.Add(parts[0].Trim());
                        values.Add(value);

                    }

                }
                settings.keys = keys.ToArray();
                settings.values = values.ToArray();

            }

            data = null;
            isReady = true;

        }

        private static Dictionary<string, float> GetData() {

            if (data != null) return data;
            data = new Dictionary<string, float>();
            var settings = GetSettings();
            if (settings != null && settings.keys != null && settings.values != null) {

                for (int i = 0; i < settings.keys.Length && i < settings.values.Length; ++i) data[settings.keys[i]] = settings.values[i];

            }

            return data;

        }

        public static bool HasKey(string key) {

            return key != null && GetData().ContainsKey(key);

        }

        internal static bool TryGet(string key, out float value) {

            value = 0f;
            return key != null && GetData().TryGetValue(key, out value);

        }

        /// <summary>The value of the key (0 when missing).</summary>
        public static float Get(string key) {

            float value;
            TryGet(key, out value);
            return value;

        }

        public static bool Get(GDBool value) {

            return value.Get();

        }

    }

    /// <summary>A game-data value: the value of its key, or its default.</summary>
    [Serializable]
    public class GDFloat {

        public string key;
        public float value;
        [NonSerialized] private bool forced;

        public float Get() {

            float result;
            return (this.forced == false && GameDataSystem.TryGet(this.key, out result) == true ? result : this.value);

        }

        /// <summary>Replaces the value (the key is no longer read).</summary>
        public void ForceSet(float value) {

            this.value = value;
            this.forced = true;

        }

    }

    [Serializable]
    public class GDInt {

        public string key;
        public int value;
        [NonSerialized] private bool forced;

        public int Get() {

            float result;
            return (this.forced == false && GameDataSystem.TryGet(this.key, out result) == true ? Mathf.RoundToInt(result) : this.value);

        }

        public void ForceSet(int value) {

            this.value = value;
            this.forced = true;

        }

    }

    [Serializable]
    public class GDBool {

        public string key;
        public bool value;

        public GDBool() { }

        public GDBool(string key) { this.key = key; }

        public bool Get() {

            float result;
            return (GameDataSystem.TryGet(this.key, out result) == true ? result != 0f : this.value);

        }

    }

    [Serializable]
    public class GDEnum {

        public string key;
        public int value;

        public T Get<T>() where T : struct {

            float result;
            var number = (GameDataSystem.TryGet(this.key, out result) == true ? Mathf.RoundToInt(result) : this.value);
            return (T)Enum.ToObject(typeof(T), number);

        }

    }

}
