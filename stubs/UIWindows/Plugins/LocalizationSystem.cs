// Stand-in for the window framework (UnityEngine.UI.Windows): localization (texts by key in the current language).
//
// Data source: the LocalizationSettings asset (src's data structure: keys, and per language a row of
// texts, values[(int)language].values[keyIndex]; the languages list; the current and default language).
// It is the asset LocalizationManager loads with WindowSystemResources.Load<LocalizationSettings>(
// "MW2.Modules/Localization/LocalizationSettings"), i.e. the engine's Resources at that path (same object),
// and whose url it sets before TryToLoadCache. TryToLoadCache fills it from the cache when there is one:
// a CSV file (what the game's LocalizationService delivers and CSVParser reads) at
// Application.persistentDataPath/UIWindows/Localization.csv, header row "Key,<SystemLanguage name>,...",
// then one row per key. A service's data (LocalizationService.GetData) is applied the same way and written
// to the cache. Texts are string.Format patterns ({0}...); a text with declension holds its forms split
// by '|' (one|few|many, chosen by the first number parameter).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine.UI.Windows.Plugins.Services;

namespace UnityEngine.UI.Windows.Plugins.Localization {

    public class LocalizationSystem : ServiceManager<LocalizationSystem> {

        private static bool isReady;
        private static Dictionary<string, int> keyIndex;
        private static LocalizationSettings settingsCache;

        protected override ServiceSettings LoadSettings(string path) {

            return WindowSystemResources.Load<LocalizationSettings>(path);

        }

        private static LocalizationSettings GetSettings() {

            if (settingsCache == null) settingsCache = GetInstance().settings as LocalizationSettings;
            return settingsCache;

        }

        private static string CachePath() {

            return Path.Combine(Application.persistentDataPath, "UIWindows", "Localization.csv");

        }

        #region Loading
        public static bool IsReady() {

            return isReady;

        }

        /// <summary>Fills the settings from the cached CSV (when there is one); the system is ready after.</summary>
        public static void TryToLoadCache() {

            var path = CachePath();
            if (File.Exists(path) == true) Apply(File.ReadAllText(path));
            keyIndex = null;
            isReady = true;

        }

        /// <summary>Runs the localization services; the data one delivers is applied and cached.</summary>
        protected override IEnumerator OnInitialize() {

            var settings = GetSettings();
            if (settings == null) yield break;
            foreach (var service in this.GetComponents<LocalizationService>()) {

                if (service.isActive == false) continue;
                var request = service.GetData(settings, result => {
                    if (result == null || result.hasError == true || string.IsNullOrEmpty(result.data) == true) return;
                    Apply(result.data);
                    Directory.CreateDirectory(Path.GetDirectoryName(CachePath()));
                    File.WriteAllText(CachePath(), result.data);
                    WindowSystem.SendLocalizationChanged();
                });
                while (request.MoveNext() == true) yield return null;

            }

        }

        private static void Apply(string csv) {

            var settings = GetSettings();
            if (settings == null) return;
            var rows = ReadCSV(csv);
            if (rows.Count == 0) return;

            var header = rows[0];
            var languages = new List<SystemLanguage>();
            var columns = new List<int>();
            for (int i = 1; i < header.Length; ++i) {

                SystemLanguage language;
                if (Enum.TryParse(header[i].Trim(), true, out language) == false) continue;
                languages.Add(language);
                columns.Add(i);

            }

            var keys = new string[rows.Count - 1];
            var values = new Dictionary<int, string[]>();
            var maxKey = 0;
            foreach (var language in languages) {

                values[(int)language] = new string[keys.Length];
                maxKey = Math.Max(maxKey, (int)language + 1);

            }
            for (int r = 1; r < rows.Count; ++r) {

                var row = rows[r];
                keys[r - 1] = row[0];
                for (int l = 0; l < languages.Count; ++l) values[(int)languages[l]][r - 1] = (columns[l] < row.Length ? row[columns[l]] : string.Empty);

            }

            settings.FillKeys(keys);
            settings.FillValues(values, maxKey);
            settings.FillLanguages(languages.ToArray());
            if (languages.Contains(settings.data.currentLanguage) == false && languages.Count > 0) settings.FillCurrentLanguage(languages.Contains(settings.data.defaultLanguage) == true ? settings.data.defaultLanguage : languages[0]);
            keyIndex = null;

        }

        /// <summary>Rows of fields: commas separate, quotes wrap fields, doubled quotes escape one.</summary>
        private static List<string[]> ReadCSV(string text) {

            var rows = new List<string[]>();
            var fields = new List<string>();
            var field = new StringBuilder();
            var quoted = false;
            text = text.Replace("\r\n", "\n");
            for (int i = 0; i < text.Length; ++i) {

                var c = text[i];
                if (quoted == true) {

                    if (c == '"' && i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); ++i; }
                    else if (c == '"') quoted = false;
                    else field.Append(c);

                } else if (c == '"') {

                    quoted = true;

                } else if (c == ',') {

                    fields.Add(field.ToString().Trim());
                    field.Clear();

                } else if (c == '\n') {

                    fields.Add(field.ToString().Trim());
                    field.Clear();
                    rows.Add(fields.ToArray());
                    fields.Clear();

                } else {

                    field.Append(c);

                }

            }
            if (field.Length > 0 || fields.Count > 0) {

                fields.Add(field.ToString().Trim());
                rows.Add(fields.ToArray());

            }

            return rows;

        }
        #endregion

        #region Texts
        private static bool TryGetText(string key, SystemLanguage language, out string text) {

            text = null;
            var settings = GetSettings();
            if (key == null || settings == null || settings.data.keys == null || settings.data.values == null) return false;

            if (keyIndex == null) {

                keyIndex = new Dictionary<string, int>();
                for (int i = 0; i < settings.data.keys.Length; ++i) {

                    if (settings.data.keys[i] != null) keyIndex[settings.data.keys[i]] = i;

                }

            }

            int index;
            string[] values;
            if (keyIndex.TryGetValue(key, out index) == false) return false;
            if (settings.data.TryGetValue((int)language, out values) == false && settings.data.TryGetValue((int)settings.data.defaultLanguage, out values) == false) return false;
            if (values == null || index >= values.Length || values[index] == null) return false;
            text = values[index];
            return true;

        }

        /// <summary>The text of the key in the current language, formatted with the parameters (the key itself when missing).</summary>
        public static string Get(string key, params object[] parameters) {

            string text;
            if (TryGetText(key, GetCurrentLanguage(), out text) == false) return key ?? string.Empty;
            return Format(text, parameters, text.IndexOf('|') >= 0, false);

        }

        public static string Get(LocalizationKey key, params object[] parameters) {

            string text;
            if (key.IsNone() == true) return string.Empty;
            if (TryGetText(key.key, GetCurrentLanguage(), out text) == false) return key.key;
            return Format(text, parameters, key.formatWithDeclension == true || text.IndexOf('|') >= 0, key.outputDeclensionWithoutNumber);

        }

        private static string Format(string text, object[] parameters, bool declension, bool withoutNumber) {

            if (declension == true) {

                var forms = text.Split('|');
                double number = 0d;
                if (parameters != null && parameters.Length > 0 && parameters[0] != null) double.TryParse(Convert.ToString(parameters[0], CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out number);
                text = forms[Math.Min(forms.Length - 1, DeclensionForm((long)Math.Abs(number), forms.Length))];
                if (withoutNumber == true) text = text.Replace("{0}", string.Empty).Trim();

            }

            if (parameters == null || parameters.Length == 0) return text;
            try {

                return string.Format(text, parameters);

            } catch (FormatException) {

                return text;

            }

        }

        /// <summary>Form index: with 3 forms Slavic rules (1 / 2-4 / 5+), with 2 forms one / other.</summary>
        private static int DeclensionForm(long n, int forms) {

            if (forms < 3) return (n == 1 ? 0 : 1);
            if (n % 10 == 1 && n % 100 != 11) return 0;
            if (n % 10 >= 2 && n % 10 <= 4 && (n % 100 < 10 || n % 100 >= 20)) return 1;
            return 2;

        }

        /// <summary>How many {n} parameters the key's text takes in that language.</summary>
        public static int GetParametersCount(string key, SystemLanguage language) {

            string text;
            if (TryGetText(key, language, out text) == false) return 0;
            var count = 0;
            for (int i = 0; i < 10; ++i) {

                if (text.Contains("{" + i + "}") == true || text.Contains("{" + i + ":") == true) count = i + 1;

            }

            return count;

        }

        public static bool IsNeedToFormatWithDeclension(string key, SystemLanguage language) {

            string text;
            return TryGetText(key, language, out text) == true && text.IndexOf('|') >= 0;

        }
        #endregion

        #region Languages
        public static SystemLanguage GetCurrentLanguage() {

            var settings = GetSettings();
            return (settings != null ? settings.data.currentLanguage : SystemLanguage.English);

        }

        public static SystemLanguage[] GetLanguagesList() {

            var settings = GetSettings();
            return (settings != null && settings.data.languages != null ? (SystemLanguage[])settings.data.languages.Clone() : new SystemLanguage[0]);

        }

        public static string[] GetLanguagesListString() {

            return Array.ConvertAll(GetLanguagesList(), x => x.ToString());

        }

        public static int GetCurrentLanguageIndex() {

            return Array.IndexOf(GetLanguagesList(), GetCurrentLanguage());

        }

        /// <summary>Switches the language; open windows are told (OnLocalizationChanged).</summary>
        public static void SetLanguageIndex(int index) {

            var settings = GetSettings();
            var languages = GetLanguagesList();
            if (settings == null || index < 0 || index >= languages.Length) return;
            if (settings.data.currentLanguage == languages[index]) return;
            settings.FillCurrentLanguage(languages[index]);
            WindowSystem.SendLocalizationChanged();

        }

        /// <summary>Takes a language out of the list (and its texts out of use).</summary>
        public static void RemoveLanguage(SystemLanguage language) {

            var settings = GetSettings();
            if (settings == null || settings.data.languages == null) return;
            var list = new List<SystemLanguage>(settings.data.languages);
            if (list.Remove(language) == false) return;
            settings.FillLanguages(list.ToArray());
            if (settings.data.values != null) settings.RemoveLanguage((int)language);
            if (settings.data.currentLanguage == language && list.Count > 0) settings.FillCurrentLanguage(list.Contains(settings.data.defaultLanguage) == true ? settings.data.defaultLanguage : list[0]);

        }

        /// <summary>The language of a Steam language name (english, russian, schinese, ...).</summary>
        public static SystemLanguage GetSteamLanguage(string steamLanguage) {

            switch ((steamLanguage ?? string.Empty).ToLowerInvariant()) {
                case "schinese": return SystemLanguage.ChineseSimplified;
                case "tchinese": return SystemLanguage.ChineseTraditional;
                case "koreana": return SystemLanguage.Korean;
                case "brazilian": return SystemLanguage.Portuguese;
                case "latam": return SystemLanguage.Spanish;
                default:
                    SystemLanguage language;
                    return (Enum.TryParse(steamLanguage, true, out language) == true ? language : SystemLanguage.English);
            }

        }
        #endregion

    }

}
