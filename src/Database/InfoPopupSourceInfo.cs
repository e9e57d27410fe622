/*
 * Database entry holding the localization keys for an info popup's header, body text and button,
 * plus its image resource.
 */
namespace MW2.Database {

    public class InfoPopupSourceInfo : DatabaseItem<InfoPopupSourceInfo> {

        public UnityEngine.UI.Windows.Plugins.Localization.LocalizationKey header;
        public UnityEngine.UI.Windows.Plugins.Localization.LocalizationKey text;
        public UnityEngine.UI.Windows.Plugins.Localization.LocalizationKey button;
        public UnityEngine.UI.Windows.ResourceAuto image;

    }

}
