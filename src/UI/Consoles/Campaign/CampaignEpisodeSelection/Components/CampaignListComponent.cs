/*
 * List of campaign groups that creates one CampaignItemComponent per group between BeginLoad and
 * EndLoad. It unlocks an item only if the group before it is completed.
 */
using System;
using UnityEngine;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Consoles.Campaign.CampaignEpisodeSelection.Components
{

    using MW2.Managers;

    public class CampaignListComponent : ListComponent {

        public void SetInfo(MW2.Database.CampaignMapInfo[] groups, Action<MW2.Database.CampaignMapInfo> onClick) {

            this.BeginLoad();
            this.SetItems<CampaignItemComponent>(groups.Length, (item, index) =>
            {
                var previousGroup = index > 0 ? groups[index - 1] : null;
                // Example with groups [A, B, C] where only A is completed: A is enabled because it
                // has no predecessor, B is enabled because A is done, and C stays locked. Order
                // follows the array passed in.
                item.SetInfo(groups[index], previousGroup == null || CampaignManager.IsCompleted(previousGroup));
                item.SetCallback(delegate {
                    // The callback captures index and reads the array at click time, so it always
                    // reports the group this item was built for.
                    onClick(groups[index]);
                });
            });
            this.EndLoad();
            
        }
    }

}
