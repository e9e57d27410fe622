/*
 * Shows a profile statistic as a grid of captioned values: one item per statistic entry, or a
 * fixed maxCount items when that is positive.
 */
using MW2.Managers.SocialPlatforms;
using UnityEngine.Extensions;
using UnityEngine.UI;
using UnityEngine.UI.Windows;
using UnityEngine.Events;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Extensions;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.UI.Mobile.Profile.Statistics.Components
{
    public class StatisticGridComponent : ListComponent
    {
        public GridLayoutGroup grid;

        public LocalizationKey[] keys;
        public FullTextFormat[] textFormats;

        public int maxCount = -1;

        public void SetInfo(ProfileStatistic statistic)
        {
            // keys and textFormats are indexed alongside the items, so each needs at least as many
            // entries as the count. For example, maxCount 6 needs six of each.
            this.SetItems<StatisticGridItemComponent>(this.maxCount > 0 ? this.maxCount : statistic.Count(), (item, index) =>
            {
                item.SetParent(this, true, true);
                item.SetValue(statistic.GetItemByIndex(index), this.keys[index], this.textFormats[index]);
                item.SetResetState();
            });

            // Toggling the layout group off and on makes it lay out the new items again.
            this.grid.enabled = false;
            this.grid.enabled = true;
        }
    }
}
