/*
 * Navigation helpers for the episode selection screen, targeting three destinations: the main
 * console, the campaign map and the campaign video. Each destination has one private INTERNAL_Flow
 * method that calls WindowSystemFlow.DoFlow with this screen, a fixed screen id and that
 * destination's navigation id. The public wrappers differ only in the three flags they forward
 * (hide, hideWait, async) and, for the campaign map, in passing data and an onInstance callback. A
 * name containing Hide sets hide, Wait also sets hideWait, and Async sets async.
 */
using System;
using UnityEngine.UI.Windows;

namespace MW2.UI.Consoles.Campaign.CampaignEpisodeSelection
{

    public class CampaignEpisodeSelectionScreenBase : CampaignContainer
    {
            /// <summary>
            /// The six main console wrappers cover the flag combinations (hide, hideWait, async):
            /// none, hide, hide+wait, async, async+hide and async+hide+wait. Wait never appears
            /// without hide. The other destinations use the same six combinations.
            /// </summary>
            public virtual MW2.UI.Consoles.MainConsole.MainConsoleScreen FlowMainConsole() {
                    return this.INTERNAL_FlowMainConsole(false, false, false);
            }
            public virtual MW2.UI.Consoles.MainConsole.MainConsoleScreen FlowHideMainConsole() {
                return this.INTERNAL_FlowMainConsole(true, false, false);
            }
            public virtual MW2.UI.Consoles.MainConsole.MainConsoleScreen FlowWaitHideMainConsole() {
                return this.INTERNAL_FlowMainConsole(true, true, false);
            }
            public virtual MW2.UI.Consoles.MainConsole.MainConsoleScreen FlowAsyncMainConsole() {
                return this.INTERNAL_FlowMainConsole(false, false, true);
            }
            public virtual MW2.UI.Consoles.MainConsole.MainConsoleScreen FlowAsyncHideMainConsole() {
                return this.INTERNAL_FlowMainConsole(true, false, true);
            }
            public virtual MW2.UI.Consoles.MainConsole.MainConsoleScreen FlowAsyncWaitHideMainConsole() {
                return this.INTERNAL_FlowMainConsole(true, true, true);
            }
            /// <summary>
            /// The two callbacks default to null, and so does onParametersPassCall for every
            /// wrapper without data. The only caller values are the flags, which DoFlow receives
            /// together with the callbacks.
            /// </summary>
            private MW2.UI.Consoles.MainConsole.MainConsoleScreen INTERNAL_FlowMainConsole(bool hide, bool hideWait, bool async, Action<MW2.UI.Consoles.MainConsole.MainConsoleScreen> onParametersPassCall = null, Action<MW2.UI.Consoles.MainConsole.MainConsoleScreen> onInstance = null) {
                    return WindowSystemFlow.DoFlow<MW2.UI.Consoles.MainConsole.MainConsoleScreen>(this, (int)MW2.UI.Screens.ScreenId.MWOriginal, (int)MW2.UI.ScreensNavigation.MWOriginalConsolesNavigationNavigation.MainConsole, hide, hideWait, onParametersPassCall, onInstance, async);
                }
            /// <summary>
            /// These campaign map wrappers pass no data, so no OnParametersPass call is made on the
            /// new CampaignMapScreen.
            /// </summary>
            public virtual MW2.UI.Consoles.Campaign.CampaignMap.CampaignMapScreen FlowCampaignMap() {
                    return this.INTERNAL_FlowCampaignMap(false, false, false);
            }
            public virtual MW2.UI.Consoles.Campaign.CampaignMap.CampaignMapScreen FlowHideCampaignMap() {
                return this.INTERNAL_FlowCampaignMap(true, false, false);
            }
            public virtual MW2.UI.Consoles.Campaign.CampaignMap.CampaignMapScreen FlowWaitHideCampaignMap() {
                return this.INTERNAL_FlowCampaignMap(true, true, false);
            }
            public virtual MW2.UI.Consoles.Campaign.CampaignMap.CampaignMapScreen FlowAsyncCampaignMap() {
                return this.INTERNAL_FlowCampaignMap(false, false, true);
            }
            public virtual MW2.UI.Consoles.Campaign.CampaignMap.CampaignMapScreen FlowAsyncHideCampaignMap() {
                return this.INTERNAL_FlowCampaignMap(true, false, true);
            }
            public virtual MW2.UI.Consoles.Campaign.CampaignMap.CampaignMapScreen FlowAsyncWaitHideCampaignMap() {
                return this.INTERNAL_FlowCampaignMap(true, true, true);
            }
            /// <summary>
            /// This is the only place the CampaignMap navigation id is used. Every campaign map
            /// wrapper, with or without data, funnels through here.
            /// </summary>
            private MW2.UI.Consoles.Campaign.CampaignMap.CampaignMapScreen INTERNAL_FlowCampaignMap(bool hide, bool hideWait, bool async, Action<MW2.UI.Consoles.Campaign.CampaignMap.CampaignMapScreen> onParametersPassCall = null, Action<MW2.UI.Consoles.Campaign.CampaignMap.CampaignMapScreen> onInstance = null) {
                    return WindowSystemFlow.DoFlow<MW2.UI.Consoles.Campaign.CampaignMap.CampaignMapScreen>(this, (int)MW2.UI.Screens.ScreenId.MWOriginal, (int)MW2.UI.ScreensNavigation.MWOriginalConsolesNavigationNavigation.CampaignMap, hide, hideWait, onParametersPassCall, onInstance, async);
                }
            /// <summary>
            /// The data overloads build a lambda that calls OnParametersPass(data) on the screen
            /// DoFlow produces. The data is captured in the closure until then.
            /// </summary>
            public virtual MW2.UI.Consoles.Campaign.CampaignMap.CampaignMapScreen FlowCampaignMap(MW2.Database.CampaignMapInfo data) {
                    return this.INTERNAL_FlowCampaignMap(false, false, false, (_w) => _w.OnParametersPass(data));
            }
            /// <summary>
            /// The onInstance overloads take the callback first and the data second. The callback
            /// is forwarded as the last argument of INTERNAL_FlowCampaignMap, after the parameters
            /// lambda.
            /// </summary>
            public virtual MW2.UI.Consoles.Campaign.CampaignMap.CampaignMapScreen FlowCampaignMap(Action<MW2.UI.Consoles.Campaign.CampaignMap.CampaignMapScreen> onInstance, MW2.Database.CampaignMapInfo data) {
                    return this.INTERNAL_FlowCampaignMap(false, false, false, (_w) => _w.OnParametersPass(data), onInstance);
            }
            /// <summary>
            /// Example: the episode selection screen calls this with a clicked group.
            /// INTERNAL_FlowCampaignMap receives hide = true, hideWait = false, async = false and
            /// the OnParametersPass lambda. DoFlow then targets the CampaignMap navigation id, and
            /// the map screen stores the group in its campaignMapInfo field.
            /// </summary>
            public virtual MW2.UI.Consoles.Campaign.CampaignMap.CampaignMapScreen FlowHideCampaignMap(MW2.Database.CampaignMapInfo data) {
                return this.INTERNAL_FlowCampaignMap(true, false, false, (_w) => _w.OnParametersPass(data));
            }
            public virtual MW2.UI.Consoles.Campaign.CampaignMap.CampaignMapScreen FlowHideCampaignMap(Action<MW2.UI.Consoles.Campaign.CampaignMap.CampaignMapScreen> onInstance, MW2.Database.CampaignMapInfo data) {
                return this.INTERNAL_FlowCampaignMap(true, false, false, (_w) => _w.OnParametersPass(data), onInstance);
            }
            /// <summary>
            /// The same as FlowHideCampaignMap(data), but hideWait is also true.
            /// </summary>
            public virtual MW2.UI.Consoles.Campaign.CampaignMap.CampaignMapScreen FlowWaitHideCampaignMap(MW2.Database.CampaignMapInfo data) {
                return this.INTERNAL_FlowCampaignMap(true, true, false, (_w) => _w.OnParametersPass(data));
            }
            public virtual MW2.UI.Consoles.Campaign.CampaignMap.CampaignMapScreen FlowWaitHideCampaignMap(Action<MW2.UI.Consoles.Campaign.CampaignMap.CampaignMapScreen> onInstance, MW2.Database.CampaignMapInfo data) {
                return this.INTERNAL_FlowCampaignMap(true, true, false, (_w) => _w.OnParametersPass(data), onInstance);
            }
            /// <summary>
            /// Async without hide: the flags forwarded are (false, false, true), plus the data
            /// lambda.
            /// </summary>
            public virtual MW2.UI.Consoles.Campaign.CampaignMap.CampaignMapScreen FlowAsyncCampaignMap(MW2.Database.CampaignMapInfo data) {
                return this.INTERNAL_FlowCampaignMap(false, false, true, (_w) => _w.OnParametersPass(data));
            }
            public virtual MW2.UI.Consoles.Campaign.CampaignMap.CampaignMapScreen FlowAsyncCampaignMap(Action<MW2.UI.Consoles.Campaign.CampaignMap.CampaignMapScreen> onInstance, MW2.Database.CampaignMapInfo data) {
                return this.INTERNAL_FlowCampaignMap(false, false, true, (_w) => _w.OnParametersPass(data), onInstance);
            }
            public virtual MW2.UI.Consoles.Campaign.CampaignMap.CampaignMapScreen FlowAsyncHideCampaignMap(MW2.Database.CampaignMapInfo data) {
                return this.INTERNAL_FlowCampaignMap(true, false, true, (_w) => _w.OnParametersPass(data));
            }
            public virtual MW2.UI.Consoles.Campaign.CampaignMap.CampaignMapScreen FlowAsyncHideCampaignMap(Action<MW2.UI.Consoles.Campaign.CampaignMap.CampaignMapScreen> onInstance, MW2.Database.CampaignMapInfo data) {
                return this.INTERNAL_FlowCampaignMap(true, false, true, (_w) => _w.OnParametersPass(data), onInstance);
            }
            /// <summary>
            /// All three flags are set, and the data is still passed through OnParametersPass.
            /// </summary>
            public virtual MW2.UI.Consoles.Campaign.CampaignMap.CampaignMapScreen FlowAsyncWaitHideCampaignMap(MW2.Database.CampaignMapInfo data) {
                return this.INTERNAL_FlowCampaignMap(true, true, true, (_w) => _w.OnParametersPass(data));
            }
            public virtual MW2.UI.Consoles.Campaign.CampaignMap.CampaignMapScreen FlowAsyncWaitHideCampaignMap(Action<MW2.UI.Consoles.Campaign.CampaignMap.CampaignMapScreen> onInstance, MW2.Database.CampaignMapInfo data) {
                return this.INTERNAL_FlowCampaignMap(true, true, true, (_w) => _w.OnParametersPass(data), onInstance);
            }
            /// <summary>
            /// The campaign video wrappers mirror the main console set and take no data. The
            /// episode selection screen's movies button uses FlowHideCampaignVideo.
            /// </summary>
            public virtual MW2.UI.Consoles.Campaign.CampaignVideo.CampaignVideoScreen FlowCampaignVideo() {
                    return this.INTERNAL_FlowCampaignVideo(false, false, false);
            }
            public virtual MW2.UI.Consoles.Campaign.CampaignVideo.CampaignVideoScreen FlowHideCampaignVideo() {
                return this.INTERNAL_FlowCampaignVideo(true, false, false);
            }
            public virtual MW2.UI.Consoles.Campaign.CampaignVideo.CampaignVideoScreen FlowWaitHideCampaignVideo() {
                return this.INTERNAL_FlowCampaignVideo(true, true, false);
            }
            public virtual MW2.UI.Consoles.Campaign.CampaignVideo.CampaignVideoScreen FlowAsyncCampaignVideo() {
                return this.INTERNAL_FlowCampaignVideo(false, false, true);
            }
            public virtual MW2.UI.Consoles.Campaign.CampaignVideo.CampaignVideoScreen FlowAsyncHideCampaignVideo() {
                return this.INTERNAL_FlowCampaignVideo(true, false, true);
            }
            public virtual MW2.UI.Consoles.Campaign.CampaignVideo.CampaignVideoScreen FlowAsyncWaitHideCampaignVideo() {
                return this.INTERNAL_FlowCampaignVideo(true, true, true);
            }
            /// <summary>
            /// The navigation id here is CampaignVideo. The other arguments follow the same order
            /// as the other two INTERNAL_Flow methods.
            /// </summary>
            private MW2.UI.Consoles.Campaign.CampaignVideo.CampaignVideoScreen INTERNAL_FlowCampaignVideo(bool hide, bool hideWait, bool async, Action<MW2.UI.Consoles.Campaign.CampaignVideo.CampaignVideoScreen> onParametersPassCall = null, Action<MW2.UI.Consoles.Campaign.CampaignVideo.CampaignVideoScreen> onInstance = null) {
                    return WindowSystemFlow.DoFlow<MW2.UI.Consoles.Campaign.CampaignVideo.CampaignVideoScreen>(this, (int)MW2.UI.Screens.ScreenId.MWOriginal, (int)MW2.UI.ScreensNavigation.MWOriginalConsolesNavigationNavigation.CampaignVideo, hide, hideWait, onParametersPassCall, onInstance, async);
                }
    }

}
