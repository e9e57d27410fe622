/*
 * Describes one league as a database resource: a localized title, a highlight resource, a from/to
 * value range, and whether it appears in lists.
 */
namespace MW2.Database {
    using ME;

    public class LeagueInfo : DatabaseItemResourceBaseInfo<LeagueInfo> {

        public UnityEngine.UI.Windows.Plugins.Localization.LocalizationKey titleWhere;
        public UnityEngine.UI.Windows.ResourceAuto highlight;
        public UnityEngine.UI.Windows.Plugins.GameData.GDInt fromValue;
        public UnityEngine.UI.Windows.Plugins.GameData.GDInt toValue;
        public bool visibleInList = true;
        
    }
}
