/*
 * Serializable localization key that, when built from a string, looks up its parameter count and
 * declension flag for the current language.
 */
namespace UnityEngine.UI.Windows.Plugins.Localization {
    [System.Serializable]
    public struct LocalizationKey {

        public string key;
        public int parameters;
        public bool formatWithDeclension;
        public bool outputDeclensionWithoutNumber;

        public LocalizationKey(string key) {

            this.key = key;
            this.parameters = LocalizationSystem.GetParametersCount(key, LocalizationSystem.GetCurrentLanguage());
            this.formatWithDeclension = LocalizationSystem.IsNeedToFormatWithDeclension(key, LocalizationSystem.GetCurrentLanguage());
            // Always starts false in this constructor; nothing here derives it from the key.
            this.outputDeclensionWithoutNumber = false;
            
        }

        public bool IsNone() {

            // The key is trimmed before the emptiness check, so whitespace-only keys such as "  "
            // also count as none.
            return (this.key == null || string.IsNullOrEmpty(this.key.Trim()));

        }
        
    }

}
