/*
 * Empty serializable ServiceItem subtype, the element type of LocalizationSettings.items.
 */
using UnityEngine.UI.Windows.Plugins.Services;

namespace UnityEngine.UI.Windows.Plugins.Localization {
    [System.Serializable]
    public class LocalizationServiceItem : ServiceItem {

    }

}
