/*
 * Fills a list with one CampaignChestComponent per chest configured for the season. Each item gets
 * the season configuration, the player's season data and the has-new-chests flag. Each item's
 * click is wrapped so onClick receives that item's own chest.
 */
using UnityEngine;
using UnityEngine.UI.Windows.Components;

using MW2.Database;
using System;

using MW2.Managers.SocialPlatforms;

namespace MW2.UI.Mobile.Campaign
{
    namespace Campaign.Components
    {
        public class CampaignChestsComponent : ListComponent
        {
            public void SetInfo(MW2.Managers.CampaignManager.SeasonData.Season seasonData, Managers.SocialPlatforms.BinData.Campaign.Season season, bool hasNewChests, Action<MW2.Managers.CampaignManager.SeasonData.Season.Chest> onClick)
            {
                this.SetItems<CampaignChestComponent>(seasonData.chests.Length, (CampaignChestComponent item, int index) =>
                {
                    // The lambda captures this item's index, so a click looks up the matching
                    // entry in seasonData.chests.
                    item.SetInfo(seasonData, season, seasonData.chests[index], hasNewChests, () =>
                    {
                        onClick(seasonData.chests[index]);
                    });
                });
            }
        }
    }
}
