/*
 * Gives the campaign video screen typed ways to open the episode selection screen through
 * WindowSystemFlow.DoFlow. It uses the same hide, hideWait and async flag pattern as the campaign
 * map screen's wrappers. Only this one target exists here, and CampaignVideoScreen uses the hide
 * variant for its back button.
 */
namespace MW2.UI.Consoles.Campaign.CampaignVideo
{
	using System;
	
	using MW2.UI.Consoles.Campaign.CampaignEpisodeSelection;
	using MW2.UI.Consoles.Campaign.CampaignMapInfo;

	using UnityEngine.UI.Windows;
	
	public class CampaignVideoScreenBase : CampaignContainer
	{
		public virtual CampaignEpisodeSelectionScreen FlowCampaignEpisodeSelection()
		{
			return this.INTERNAL_FlowCampaignEpisodeSelection(false, false, false);
		}
		
		public virtual CampaignEpisodeSelectionScreen FlowHideCampaignEpisodeSelection()
		{
			return this.INTERNAL_FlowCampaignEpisodeSelection(true, false, false);
		}
		
		public virtual CampaignEpisodeSelectionScreen FlowWaitHideCampaignEpisodeSelection()
		{
			return this.INTERNAL_FlowCampaignEpisodeSelection(true, true, false);
		}
		
		public virtual CampaignEpisodeSelectionScreen FlowAsyncCampaignEpisodeSelection()
		{
			return this.INTERNAL_FlowCampaignEpisodeSelection(false, false, true);
		}
		
		public virtual CampaignEpisodeSelectionScreen FlowAsyncHideCampaignEpisodeSelection()
		{
			return this.INTERNAL_FlowCampaignEpisodeSelection(true, false, true);
		}
		
		public virtual CampaignEpisodeSelectionScreen FlowAsyncWaitHideCampaignEpisodeSelection()
		{
			return this.INTERNAL_FlowCampaignEpisodeSelection(true, true, true);
		}
		
		private CampaignEpisodeSelectionScreen INTERNAL_FlowCampaignEpisodeSelection(bool hide, bool hideWait, bool @async, Action<CampaignEpisodeSelectionScreen> onParametersPassCall = null, Action<CampaignEpisodeSelectionScreen> onInstance = null)
		{
			// Passes 260 as the first number where the map screen passes 258, with the same target
			// number 257; both callbacks default to null.
			return UnityEngine.UI.Windows.WindowSystemFlow.DoFlow<CampaignEpisodeSelectionScreen>(this, 260, 257, hide, hideWait, onParametersPassCall, onInstance, @async);
		}
	}
}
