/*
 * Shows a campaign map's star progress as text such as "3/9", reading both the earned and the
 * maximum star counts from the active local profile's campaign data.
 */
using UnityEngine;
using UnityEngine.UI.Windows.Components;
using MW2.Database;
using MW2.Managers;

namespace MW2.UI.Mobile.Campaign.Campaign.Components
{
	public class StarsComponent : TextComponent
    {
		public void SetInfo(MW2.Database.CampaignMapInfo campaignMapInfo)
		{
			int progressValue = SocialUtils.GetActive().GetLocalProfile().binData.campaign.GetStarsCurrentCount(campaignMapInfo);
			int totalValue = SocialUtils.GetActive().GetLocalProfile().binData.campaign.GetStarsMaxCount(campaignMapInfo);
			SetText(string.Format("{0}/{1}", progressValue, totalValue));
		}
	}
}
