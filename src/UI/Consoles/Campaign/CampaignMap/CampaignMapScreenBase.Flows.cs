/*
 * Gives the campaign map screen typed ways to open two other windows, the episode selection screen
 * and the map info screen, through WindowSystemFlow.DoFlow. Each public method is a thin wrapper
 * that fixes three flags, hide, hideWait and async, and forwards to one private helper per target
 * screen. That helper adds this window and two fixed numeric arguments. The map info overloads
 * that take a map and a start callback also wrap them in a lambda that calls OnParametersPass on
 * the new screen. That call is how CampaignMapInfoScreen gets the mapInfo and onStart fields that
 * its OnShowBegin and DoBattle later read.
 */
namespace MW2.UI.Consoles.Campaign.CampaignMap
{
	using System;
	using MW2.UI.Consoles.Campaign;
	using MW2.UI.Consoles.Campaign.CampaignEpisodeSelection;
	using MW2.UI.Consoles.Campaign.CampaignMapInfo;
	using MW2.Database;
	
	using UnityEngine.UI.Windows;

	public partial class CampaignMapScreenBase : CampaignContainer
	{
		/// <summary>
		/// The flag pattern is the same for every wrapper below. The plain name passes all three
		/// flags as false, Hide sets hide, WaitHide sets hide and hideWait, and Async also sets
		/// async. The parameterless wrappers pass neither parameters nor an instance callback.
		/// </summary>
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
		
		/// <summary>
		/// Both callbacks default to null, so the parameterless wrappers give DoFlow nothing to run
		/// on the new window. The two numbers are passed unchanged, and the returned screen is
		/// whatever DoFlow returns.
		/// </summary>
		private CampaignEpisodeSelectionScreen INTERNAL_FlowCampaignEpisodeSelection(bool hide, bool hideWait, bool @async, Action<CampaignEpisodeSelectionScreen> onParametersPassCall = null, Action<CampaignEpisodeSelectionScreen> onInstance = null)
		{
			return UnityEngine.UI.Windows.WindowSystemFlow.DoFlow<CampaignEpisodeSelectionScreen>(this, 258, 257, hide, hideWait, onParametersPassCall, onInstance, @async);
		}

		/// <summary>
		/// Opens the map info screen without passing a map, so that screen's mapInfo and onStart
		/// keep whatever values the instance already holds.
		/// </summary>
		public virtual CampaignMapInfoScreen FlowCampaignMapInfo()
		{
			return this.INTERNAL_FlowCampaignMapInfo(false, false, false);
		}
		
		public virtual CampaignMapInfoScreen FlowHideCampaignMapInfo()
		{
			return this.INTERNAL_FlowCampaignMapInfo(true, false, false);
		}
		
		public virtual CampaignMapInfoScreen FlowWaitHideCampaignMapInfo()
		{
			return this.INTERNAL_FlowCampaignMapInfo(true, true, false);
		}
		
		public virtual CampaignMapInfoScreen FlowAsyncCampaignMapInfo()
		{
			return this.INTERNAL_FlowCampaignMapInfo(false, false, true);
		}
		
		public virtual CampaignMapInfoScreen FlowAsyncHideCampaignMapInfo()
		{
			return this.INTERNAL_FlowCampaignMapInfo(true, false, true);
		}
		
		public virtual CampaignMapInfoScreen FlowAsyncWaitHideCampaignMapInfo()
		{
			return this.INTERNAL_FlowCampaignMapInfo(true, true, true);
		}
		
		/// <summary>
		/// Has the same shape as the episode selection helper and differs only in the target type
		/// and its second number, 259 rather than 257.
		/// </summary>
		private CampaignMapInfoScreen INTERNAL_FlowCampaignMapInfo(bool hide, bool hideWait, bool @async, Action<CampaignMapInfoScreen> onParametersPassCall = null, Action<CampaignMapInfoScreen> onInstance = null)
		{
			return UnityEngine.UI.Windows.WindowSystemFlow.DoFlow<CampaignMapInfoScreen>(this, 258, 259, hide, hideWait, onParametersPassCall, onInstance, @async);
		}

		/// <summary>
		/// The lambda captures mapInfo and onStart and is handed to DoFlow as onParametersPassCall;
		/// no instance callback is given.
		/// </summary>
		public virtual CampaignMapInfoScreen FlowCampaignMapInfo(MapBaseInfo mapInfo, Action<MW2.Managers.AIComplexity, int, int> onStart)
		{
			return this.INTERNAL_FlowCampaignMapInfo(false, false, false, (CampaignMapInfoScreen w) => { w.OnParametersPass(mapInfo, onStart); }, null);
		}
		
		/// <summary>
		/// Same as the overload above, plus an onInstance callback forwarded to DoFlow unchanged.
		/// The remaining overloads repeat this pair for each flag combination.
		/// </summary>
		public virtual CampaignMapInfoScreen FlowCampaignMapInfo(Action<CampaignMapInfoScreen> onInstance, MapBaseInfo mapInfo, Action<MW2.Managers.AIComplexity, int, int> onStart)
		{
			return this.INTERNAL_FlowCampaignMapInfo(false, false, false, (CampaignMapInfoScreen w) => { w.OnParametersPass(mapInfo, onStart); }, onInstance);
		}
		
		/// <summary>
		/// Parameterized hide variant: hide is true, hideWait and async are false.
		/// </summary>
		public virtual CampaignMapInfoScreen FlowHideCampaignMapInfo(MapBaseInfo mapInfo, Action<MW2.Managers.AIComplexity, int, int> onStart)
		{
			return this.INTERNAL_FlowCampaignMapInfo(true, false, false, (CampaignMapInfoScreen w) => { w.OnParametersPass(mapInfo, onStart); }, null);
		}
		
		public virtual CampaignMapInfoScreen FlowHideCampaignMapInfo(Action<CampaignMapInfoScreen> onInstance, MapBaseInfo mapInfo, Action<MW2.Managers.AIComplexity, int, int> onStart)
		{
			return this.INTERNAL_FlowCampaignMapInfo(true, false, false, (CampaignMapInfoScreen w) => { w.OnParametersPass(mapInfo, onStart); }, onInstance);
		}
		
		/// <summary>
		/// hide and hideWait are true, async is false.
		/// </summary>
		public virtual CampaignMapInfoScreen FlowWaitHideCampaignMapInfo(MapBaseInfo mapInfo, Action<MW2.Managers.AIComplexity, int, int> onStart)
		{
			return this.INTERNAL_FlowCampaignMapInfo(true, true, false, (CampaignMapInfoScreen w) => { w.OnParametersPass(mapInfo, onStart); }, null);
		}
		
		public virtual CampaignMapInfoScreen FlowWaitHideCampaignMapInfo(Action<CampaignMapInfoScreen> onInstance, MapBaseInfo mapInfo, Action<MW2.Managers.AIComplexity, int, int> onStart)
		{
			return this.INTERNAL_FlowCampaignMapInfo(true, true, false, (CampaignMapInfoScreen w) => { w.OnParametersPass(mapInfo, onStart); }, onInstance);
		}
		
		/// <summary>
		/// async is true, hide and hideWait are false.
		/// </summary>
		public virtual CampaignMapInfoScreen FlowAsyncCampaignMapInfo(MapBaseInfo mapInfo, Action<MW2.Managers.AIComplexity, int, int> onStart)
		{
			return this.INTERNAL_FlowCampaignMapInfo(false, false, true, (CampaignMapInfoScreen w) => { w.OnParametersPass(mapInfo, onStart); }, null);
		}
		
		public virtual CampaignMapInfoScreen FlowAsyncCampaignMapInfo(Action<CampaignMapInfoScreen> onInstance, MapBaseInfo mapInfo, Action<MW2.Managers.AIComplexity, int, int> onStart)
		{
			return this.INTERNAL_FlowCampaignMapInfo(false, false, true, (CampaignMapInfoScreen w) => { w.OnParametersPass(mapInfo, onStart); }, onInstance);
		}
		
		public virtual CampaignMapInfoScreen FlowAsyncHideCampaignMapInfo(MapBaseInfo mapInfo, Action<MW2.Managers.AIComplexity, int, int> onStart)
		{
			return this.INTERNAL_FlowCampaignMapInfo(true, false, true, (CampaignMapInfoScreen w) => { w.OnParametersPass(mapInfo, onStart); }, null);
		}
		
		public virtual CampaignMapInfoScreen FlowAsyncHideCampaignMapInfo(Action<CampaignMapInfoScreen> onInstance, MapBaseInfo mapInfo, Action<MW2.Managers.AIComplexity, int, int> onStart)
		{
			return this.INTERNAL_FlowCampaignMapInfo(true, false, true, (CampaignMapInfoScreen w) => { w.OnParametersPass(mapInfo, onStart); }, onInstance);
		}
		
		/// <summary>
		/// All three flags are true. The onInstance overload below is identical apart from
		/// forwarding that callback.
		/// </summary>
		public virtual CampaignMapInfoScreen FlowAsyncWaitHideCampaignMapInfo(MapBaseInfo mapInfo, Action<MW2.Managers.AIComplexity, int, int> onStart)
		{
			return this.INTERNAL_FlowCampaignMapInfo(true, true, true, (CampaignMapInfoScreen w) => { w.OnParametersPass(mapInfo, onStart); }, null);
		}
		
		public virtual CampaignMapInfoScreen FlowAsyncWaitHideCampaignMapInfo(Action<CampaignMapInfoScreen> onInstance, MapBaseInfo mapInfo, Action<MW2.Managers.AIComplexity, int, int> onStart)
		{
			return this.INTERNAL_FlowCampaignMapInfo(true, true, true, (CampaignMapInfoScreen w) => { w.OnParametersPass(mapInfo, onStart); }, onInstance);
		}
	}
}
