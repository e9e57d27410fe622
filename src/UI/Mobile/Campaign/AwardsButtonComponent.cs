/*
 * Shows the player's current star count against one chest of the map group's season, along with
 * that chest's icon. If the profile holds a chest that GetMinChest returns, that chest is shown
 * and onClickChests is scheduled to run when a tween tagged with this component completes.
 * Otherwise the chest is chosen from the configured season by the player's star count, and nothing
 * is scheduled. If either season lookup fails, or no chest matches, the method returns and the
 * button's earlier text and icon stay as they were.
 */
using System;

using UnityEngine;
using UnityEngine.UI.Windows.Components;

using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.Database;

namespace MW2.UI.Mobile.Campaign
{
    namespace Campaign.Components
    {
        using CampaignMapInfo = MW2.Database.CampaignMapInfo;

        public class AwardsButtonComponent : ButtonComponent
        {
            public TextComponent stars;
            public ImageComponent chestIcon;

            /// <summary>
            /// Selects which icon variant GetIcon returns for the chest.
            /// </summary>
            public IconSize iconSize = IconSize.Normal;

            public void SetInfo(ILocalProfile profile, CampaignMapInfo campaignMapInfo, Action onClickChests)
            {
                var myProfile = profile;
                var seasonBinData = myProfile.binData.campaign.GetSeason(campaignMapInfo.groupId);
                var seasonData = CampaignManager.GetSeason(campaignMapInfo.groupId);
                if (seasonBinData == null || seasonData == null) return;

                var starsByProfile = myProfile.binData.campaign.GetStarsCurrentCount(campaignMapInfo);
               

                var hasResult = false;
                CampaignManager.SeasonData.Season.Chest chestData = null;
                // A non-null result means the profile still holds a chest for this season. That
                // chest's configuration wins over the star-based lookup and sets hasResult.
                var minChestBinData = seasonBinData.GetMinChest();
                if (minChestBinData == null)
                {
                    chestData = seasonData.GetChestByStars(starsByProfile);
                }
                else
                {
                    chestData = seasonData.GetChest(minChestBinData.id);
                    hasResult = true;
                }

                if (chestData == null) return;

                // For example, 7 stars against a chest whose starsMax is 10 shows "7/10".
                this.stars.SetText(string.Format("{0}/{1}", starsByProfile, chestData.starsMax));
                this.chestIcon.SetImage(chestData.info.GetIcon(this.iconSize));

                if (hasResult)
                {
                    // Existing tweens on this component are removed first. Calling SetInfo again
                    // therefore replaces the pending completion callback instead of adding a
                    // second one.
                    TweenerGlobal.instance.removeTweens(this);
                    TweenerGlobal.instance.addTween(this, 2, 0, 0).tag(this).onComplete(onClickChests);
                }
            }
        }
    }
}
