/*
 * Empty base class for the campaign map info screen.
 */
namespace MW2.UI.Consoles.Campaign.CampaignMapInfo
{
	using UnityEngine.UI.Windows;
	using MW2.UI.Consoles.Campaign;

	public class CampaignMapInfoScreenBase : CampaignContainer
	{
	}
}
