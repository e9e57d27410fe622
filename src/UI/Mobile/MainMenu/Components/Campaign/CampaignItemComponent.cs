/*
 * Fills one campaign tile from a map group: its image, either the content or the locked view
 * depending on whether the group is opened, and the group's star progress, e.g. "3/9".
 */
using UnityEngine;
using MW2.Database;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.UI.Mobile.Components;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.MainMenu.Components.Campaign
{
    public class CampaignItemComponent : AnimatedButtonComponent
    {
        public WindowComponent contentContainer;
        public WindowComponent lockedContainer;
        public TextComponent progressValue;

        public void SetInfo(ILocalProfile localProfile, CampaignMapInfo groupInfo)
        {
            SetImage(groupInfo.image);

            bool opened = CampaignManager.IsOpened(groupInfo);
            contentContainer.ShowHide(opened == true);
            lockedContainer.ShowHide(!opened);

            progressValue.SetText(string.Format("{0}/{1}",
                localProfile.binData.campaign.GetStarsCurrentCount(groupInfo),
                localProfile.binData.campaign.GetStarsMaxCount(groupInfo)));
        }
    }
}
