/*
 * Stores localization settings: a serializable Data block of keys, key hashes, languages and
 * per-language value arrays, plus a url, eTag and service items. Each Fill method replaces one
 * part of Data. FillValues builds the per-language array from a dictionary, and RemoveLanguage
 * disables an entry instead of deleting it. TryGetValue then reads a language's values, failing
 * for missing or disabled slots.
 */
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI.Windows.Plugins.Localization {

    public class LocalizationSettings : UnityEngine.UI.Windows.Plugins.Services.ServiceSettings {

        [System.Serializable]
        public struct Data {

            [System.Serializable]
            public struct Values {

                public bool enabled;
                public int key;
                public string[] values;

            }

            public LocalizationSettings.Data.Values[] values;
            public string[] keys;
            public int[] keyHashes;
            public SystemLanguage[] languages;
            public SystemLanguage defaultLanguage;
            public SystemLanguage currentLanguage;
            public int currentVersionNumber;

            public bool TryGetValue(int languageIndex, out string[] values) {
                
                values = null;
                // Indexes by position, which matches FillValues placing each entry at its
                // dictionary key.
                if (languageIndex < 0 || languageIndex >= this.values.Length) return false;

                var item = this.values[languageIndex];
                // Slots that FillValues never filled keep the default enabled = false, so they
                // fail here too.
                if (item.enabled == false) return false;

                values = item.values;
                
                return true;

            }

        }

        public string url;
        public string eTag;

        public LocalizationSettings.Data data;

        public List<LocalizationServiceItem> items = new List<LocalizationServiceItem>();

        public void FillValues(Dictionary<int, string[]> values, int maxKey) {

            // Data is a struct, so this is a copy; it is written back at the end.
            var data = this.data;
            // Every dictionary key must be below maxKey, or the indexing throws. For example, keys
            // {0, 3} with maxKey 4 leave slots 1 and 2 disabled.
            var arr = new LocalizationSettings.Data.Values[maxKey];
            foreach (var kv in values) {
                ref var value = ref arr[kv.Key];
                value = new Data.Values() {
                    enabled = true,
                    key = kv.Key,
                    values = kv.Value
                };
            }

            data.values = arr;
            this.data = data;

        }

        public void RemoveLanguage(int languageIndex) {

            var arr = this.data.values;
            for (int i = 0; i < arr.Length; ++i) {
                // Matches on the stored key field, not the array position, and disables only the
                // first match.
                if (arr[i].key == languageIndex) {
                    arr[i].enabled = false;
                    break;
                }
            }

            this.data.values = arr;

        }

        public void FillKeys(string[] keys) {

            this.data.keys = keys;

        }

        public void FillKeyHashes(int[] keys) {

            this.data.keyHashes = keys;

        }

        public void FillCurrentVersionNumber(int version) {

            this.data.currentVersionNumber = version;

        }

        public void FillLanguages(SystemLanguage[] languages) {

            this.data.languages = languages;

        }

        public void FillCurrentLanguage(SystemLanguage language) {
            
            this.data.currentLanguage = language;

        }
        
        public void FillDefaultLanguage(SystemLanguage language) {
            
            this.data.defaultLanguage = language;

        }

        public override void AddService(Services.ServiceItem item) {
            
            // The "as" cast yields null for other item types, and that null is still added.
            this.items.Add(item as LocalizationServiceItem);
            
        }

        public override List<Services.ServiceItem> GetItems() {
            
            // Builds a new list on each call, so changes to it do not touch items.
            return this.items.Cast<Services.ServiceItem>().ToList();
            
        }

    }

}
