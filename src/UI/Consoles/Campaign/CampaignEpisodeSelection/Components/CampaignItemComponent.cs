/*
 * One episode entry in the campaign list: a button showing the group's title and image, a locked
 * caption and a star counter. The star counter is read from the active social profile's campaign
 * data.
 */
using MW2.Database;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Extensions;

namespace MW2.UI.Consoles.Campaign.CampaignEpisodeSelection.Components
{

    using static MW2.Managers.SocialPlatforms.BinData;

    public class CampaignItemComponent : ButtonComponent {

        public TextComponent stars;
        public TextComponent lockedCaption;

        public void SetInfo(MW2.Database.CampaignMapInfo data, bool enabled) {

            this.SetText(data.title);
            this.SetImage(data.image);
            this.SetEnabledState(enabled);
            // The locked caption shows only when the item is disabled. Its text is set regardless,
            // so it is ready if shown.
            this.lockedCaption.ShowHide(!enabled);
            this.lockedCaption.SetText(data.keyLockedCaption);

            // Stars are formatted as current/max for this group, for example 3 of 9 gives "3/9".
            ICampaign campaign = MW2.Managers.SocialUtils.GetActive().GetLocalProfile().binData.campaign;
            this.stars.SetText(string.Format("{0}/{1}", campaign.GetStarsCurrentCount(data), campaign.GetStarsMaxCount(data)));

        }
    }

}
