/*
 * Opens CampaignMapInfoScreen from a campaign screen through WindowSystemFlow.DoFlow. Each public
 * method stands for one fixed combination of three flags, hide, hideWait and async, and only
 * forwards that combination to INTERNAL_FlowCampaignMapInfo. The overloads that take a map and a
 * start callback also pass a callback that calls OnParametersPass on the target screen. Some
 * overloads also pass an onInstance callback for the created screen. The flags reach DoFlow
 * unchanged, so what they do is decided there. Each method returns the screen that DoFlow
 * produces, cast to CampaignMapInfoScreen.
 */
using System;
using UnityEngine;
using UnityEngine.UI.Windows;
using MW2.Database;
using MW2.UI.Mobile.Campaign.CampaignMapInfo;
using MW2.Managers;

namespace MW2.UI.Mobile.Campaign.Campaign
{
    /// <summary>
    /// Base for campaign screens that need to open the map info screen. The method names encode the
    /// flag triple: "Hide" sets hide, "Wait" also sets hideWait, and "Async" sets async.
    /// </summary>
    public class CampaignScreenBase : CampaignContainer
    {
        /// <summary>
        /// All three flags are false, and no parameters or instance callback are passed.
        /// </summary>
        public virtual CampaignMapInfoScreen FlowCampaignMapInfo()
        {
            return this.INTERNAL_FlowCampaignMapInfo(false, false, false);
        }

        public virtual CampaignMapInfoScreen FlowHideCampaignMapInfo()
        {
            return this.INTERNAL_FlowCampaignMapInfo(true, false, false);
        }

        /// <summary>
        /// Both hide and hideWait are true; hideWait is never set here without hide.
        /// </summary>
        public virtual CampaignMapInfoScreen FlowWaitHideCampaignMapInfo()
        {
            return this.INTERNAL_FlowCampaignMapInfo(true, true, false);
        }

        /// <summary>
        /// Sets only async; the names containing Async then mirror the synchronous variants with
        /// the last flag true.
        /// </summary>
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
        /// The single point where every variant reaches DoFlow. This window is passed as the
        /// source, along with the two fixed integers, the three flags, both optional callbacks and
        /// async. The result comes back as a base window type and is cast to the map info screen.
        /// </summary>
        private CampaignMapInfoScreen INTERNAL_FlowCampaignMapInfo(bool hide, bool hideWait, bool async, Action<CampaignMapInfoScreen> onParametersPassCall = null, Action<CampaignMapInfoScreen> onInstance = null)
        {
            return (CampaignMapInfoScreen)WindowSystemFlow.DoFlow<CampaignMapInfoScreen>(this, 218, 231, hide, hideWait, onParametersPassCall, onInstance, async);
        }

        /// <summary>
        /// The lambda captures mapInfo and onStart. They are handed to the screen only when DoFlow
        /// invokes the parameter-pass callback, not when this method is called.
        /// </summary>
        public virtual CampaignMapInfoScreen FlowCampaignMapInfo(MapBaseInfo mapInfo, Action<AIComplexity, int, int> onStart)
        {
            return this.INTERNAL_FlowCampaignMapInfo(false, false, false, (w) => w.OnParametersPass(mapInfo, onStart));
        }

        /// <summary>
        /// Same as the two-argument overload, with onInstance also forwarded so the caller gets the
        /// created screen.
        /// </summary>
        public virtual CampaignMapInfoScreen FlowCampaignMapInfo(Action<CampaignMapInfoScreen> onInstance, MapBaseInfo mapInfo, Action<AIComplexity, int, int> onStart)
        {
            return this.INTERNAL_FlowCampaignMapInfo(false, false, false, (w) => w.OnParametersPass(mapInfo, onStart), onInstance);
        }

        public virtual CampaignMapInfoScreen FlowHideCampaignMapInfo(MapBaseInfo mapInfo, Action<AIComplexity, int, int> onStart)
        {
            return this.INTERNAL_FlowCampaignMapInfo(true, false, false, (w) => w.OnParametersPass(mapInfo, onStart));
        }

        public virtual CampaignMapInfoScreen FlowHideCampaignMapInfo(Action<CampaignMapInfoScreen> onInstance, MapBaseInfo mapInfo, Action<AIComplexity, int, int> onStart)
        {
            return this.INTERNAL_FlowCampaignMapInfo(true, false, false, (w) => w.OnParametersPass(mapInfo, onStart), onInstance);
        }

        public virtual CampaignMapInfoScreen FlowWaitHideCampaignMapInfo(MapBaseInfo mapInfo, Action<AIComplexity, int, int> onStart)
        {
            return this.INTERNAL_FlowCampaignMapInfo(true, true, false, (w) => w.OnParametersPass(mapInfo, onStart));
        }

        public virtual CampaignMapInfoScreen FlowWaitHideCampaignMapInfo(Action<CampaignMapInfoScreen> onInstance, MapBaseInfo mapInfo, Action<AIComplexity, int, int> onStart)
        {
            return this.INTERNAL_FlowCampaignMapInfo(true, true, false, (w) => w.OnParametersPass(mapInfo, onStart), onInstance);
        }

        public virtual CampaignMapInfoScreen FlowAsyncCampaignMapInfo(MapBaseInfo mapInfo, Action<AIComplexity, int, int> onStart)
        {
            return this.INTERNAL_FlowCampaignMapInfo(false, false, true, (w) => w.OnParametersPass(mapInfo, onStart));
        }

        public virtual CampaignMapInfoScreen FlowAsyncCampaignMapInfo(Action<CampaignMapInfoScreen> onInstance, MapBaseInfo mapInfo, Action<AIComplexity, int, int> onStart)
        {
            return this.INTERNAL_FlowCampaignMapInfo(false, false, true, (w) => w.OnParametersPass(mapInfo, onStart), onInstance);
        }

        public virtual CampaignMapInfoScreen FlowAsyncHideCampaignMapInfo(MapBaseInfo mapInfo, Action<AIComplexity, int, int> onStart)
        {
            return this.INTERNAL_FlowCampaignMapInfo(true, false, true, (w) => w.OnParametersPass(mapInfo, onStart));
        }

        public virtual CampaignMapInfoScreen FlowAsyncHideCampaignMapInfo(Action<CampaignMapInfoScreen> onInstance, MapBaseInfo mapInfo, Action<AIComplexity, int, int> onStart)
        {
            return this.INTERNAL_FlowCampaignMapInfo(true, false, true, (w) => w.OnParametersPass(mapInfo, onStart), onInstance);
        }

        public virtual CampaignMapInfoScreen FlowAsyncWaitHideCampaignMapInfo(MapBaseInfo mapInfo, Action<AIComplexity, int, int> onStart)
        {
            return this.INTERNAL_FlowCampaignMapInfo(true, true, true, (w) => w.OnParametersPass(mapInfo, onStart));
        }

        public virtual CampaignMapInfoScreen FlowAsyncWaitHideCampaignMapInfo(Action<CampaignMapInfoScreen> onInstance, MapBaseInfo mapInfo, Action<AIComplexity, int, int> onStart)
        {
            return this.INTERNAL_FlowCampaignMapInfo(true, true, true, (w) => w.OnParametersPass(mapInfo, onStart), onInstance);
        }
    }
}
