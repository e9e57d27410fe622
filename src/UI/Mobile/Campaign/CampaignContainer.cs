/*
 * Declares an empty campaign container type over an empty base that derives from the mobile
 * container.
 */
using UnityEngine.UI.Windows;
namespace MW2.UI.Mobile.Campaign
{
	public class CampaignContainer : CampaignContainerBase
	{
		public CampaignContainer() : base() { }
	}

	public class CampaignContainerBase : MobileContainer
	{
		public CampaignContainerBase() : base() { }
	}
}
