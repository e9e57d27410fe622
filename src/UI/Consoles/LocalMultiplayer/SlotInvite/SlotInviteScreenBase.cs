/*
 * Opens the add-local-player screen from the slot invite screen through WindowSystemFlow, in every
 * combination of three flags. Each public Flow method forwards to INTERNAL_FlowAddLocalPlayer.
 * hide is set in the Hide variants, hideWait only in the WaitHide variants (which also set hide),
 * and async in the Async variants; the plain variant clears all three. Overloads taking onInvite
 * hand it to the new screen through its OnParametersPass, and those also taking onInstance pass it
 * along unchanged. Each returns the AddLocalPlayerScreen that DoFlow gives back.
 */
using MW2.UI.Consoles.LocalMultiplayer.AddLocalPlayer;
using System;
using UnityEngine.UI.Windows;

namespace MW2.UI.Consoles.LocalMultiplayer.SlotInvite
{
    public class SlotInviteScreenBase : LocalMultiplayerContainer
    {
        /// <summary>
        /// No parameter setup is passed, so the opened screen gets no onInvite action from here.
        /// </summary>
        public virtual AddLocalPlayerScreen FlowAddLocalPlayer()
        {
            return this.INTERNAL_FlowAddLocalPlayer(false, false, false, null, null);
        }
        public virtual AddLocalPlayerScreen FlowHideAddLocalPlayer()
        {
            return this.INTERNAL_FlowAddLocalPlayer(true, false, false, null, null);
        }
        public virtual AddLocalPlayerScreen FlowWaitHideAddLocalPlayer()
        {
            return this.INTERNAL_FlowAddLocalPlayer(true, true, false, null, null);
        }
        public virtual AddLocalPlayerScreen FlowAsyncAddLocalPlayer()
        {
            return this.INTERNAL_FlowAddLocalPlayer(false, false, true, null, null);
        }
        public virtual AddLocalPlayerScreen FlowAsyncHideAddLocalPlayer()
        {
            return this.INTERNAL_FlowAddLocalPlayer(true, false, true, null, null);
        }
        public virtual AddLocalPlayerScreen FlowAsyncWaitHideAddLocalPlayer()
        {
            return this.INTERNAL_FlowAddLocalPlayer(true, true, true, null, null);
        }
        /// <summary>
        /// The single place that calls DoFlow. The two numeric arguments are the same for every
        /// variant; only the three flags and the two callbacks vary.
        /// </summary>
        private AddLocalPlayerScreen INTERNAL_FlowAddLocalPlayer(bool hide, bool hideWait, bool async, Action<AddLocalPlayerScreen> onParametersPassCall = null, Action<AddLocalPlayerScreen> onInstance = null)
        {
            return WindowSystemFlow.DoFlow<AddLocalPlayerScreen>(this, 285, 303, hide, hideWait, onParametersPassCall, onInstance, async);
        }
        /// <summary>
        /// Used by SlotInviteScreen.DoInviteLocalPlayer. The action given here reaches the opened
        /// screen through its OnParametersPass.
        /// </summary>
        public virtual AddLocalPlayerScreen FlowAddLocalPlayer(Action onInvite)
        {
            return this.INTERNAL_FlowAddLocalPlayer(false, false, false, (w) =>
            {
                w.OnParametersPass(onInvite);
            }, null);
        }
        /// <summary>
        /// Same parameter setup as above, plus onInstance forwarded to DoFlow.
        /// </summary>
        public virtual AddLocalPlayerScreen FlowAddLocalPlayer(Action<AddLocalPlayerScreen> onInstance, Action onInvite)
        {
            return this.INTERNAL_FlowAddLocalPlayer(false, false, false, (w) =>
            {
                w.OnParametersPass(onInvite);
            }, onInstance);
        }
        /// <summary>
        /// Counterpart of FlowAddLocalPlayer(onInvite) with hide set to true.
        /// </summary>
        public virtual AddLocalPlayerScreen FlowHideAddLocalPlayer(Action onInvite)
        {
            return this.INTERNAL_FlowAddLocalPlayer(true, false, false, (w) =>
            {
                w.OnParametersPass(onInvite);
            }, null);
        }
        public virtual AddLocalPlayerScreen FlowHideAddLocalPlayer(Action<AddLocalPlayerScreen> onInstance, Action onInvite)
        {
            return this.INTERNAL_FlowAddLocalPlayer(true, false, false, (w) =>
            {
                w.OnParametersPass(onInvite);
            }, onInstance);
        }
        /// <summary>
        /// Sets both hide and hideWait; no variant requests hideWait without hide.
        /// </summary>
        public virtual AddLocalPlayerScreen FlowWaitHideAddLocalPlayer(Action onInvite)
        {
            return this.INTERNAL_FlowAddLocalPlayer(true, true, false, (w) =>
            {
                w.OnParametersPass(onInvite);
            }, null);
        }
        public virtual AddLocalPlayerScreen FlowWaitHideAddLocalPlayer(Action<AddLocalPlayerScreen> onInstance, Action onInvite)
        {
            return this.INTERNAL_FlowAddLocalPlayer(true, true, false, (w) =>
            {
                w.OnParametersPass(onInvite);
            }, onInstance);
        }
        /// <summary>
        /// Async counterpart: same parameter passing, with async true and both hide flags false.
        /// </summary>
        public virtual AddLocalPlayerScreen FlowAsyncAddLocalPlayer(Action onInvite)
        {
            return this.INTERNAL_FlowAddLocalPlayer(false, false, true, (w) =>
            {
                w.OnParametersPass(onInvite);
            }, null);
        }
        public virtual AddLocalPlayerScreen FlowAsyncAddLocalPlayer(Action<AddLocalPlayerScreen> onInstance, Action onInvite)
        {
            return this.INTERNAL_FlowAddLocalPlayer(false, false, true, (w) =>
            {
                w.OnParametersPass(onInvite);
            }, onInstance);
        }
        public virtual AddLocalPlayerScreen FlowAsyncHideAddLocalPlayer(Action onInvite)
        {
            return this.INTERNAL_FlowAddLocalPlayer(true, false, true, (w) =>
            {
                w.OnParametersPass(onInvite);
            }, null);
        }
        public virtual AddLocalPlayerScreen FlowAsyncHideAddLocalPlayer(Action<AddLocalPlayerScreen> onInstance, Action onInvite)
        {
            return this.INTERNAL_FlowAddLocalPlayer(true, false, true, (w) =>
            {
                w.OnParametersPass(onInvite);
            }, onInstance);
        }
        /// <summary>
        /// All three flags true; the remaining overload follows the same pattern with onInstance.
        /// </summary>
        public virtual AddLocalPlayerScreen FlowAsyncWaitHideAddLocalPlayer(Action onInvite)
        {
            return this.INTERNAL_FlowAddLocalPlayer(true, true, true, (w) =>
            {
                w.OnParametersPass(onInvite);
            }, null);
        }
        public virtual AddLocalPlayerScreen FlowAsyncWaitHideAddLocalPlayer(Action<AddLocalPlayerScreen> onInstance, Action onInvite)
        {
            return this.INTERNAL_FlowAddLocalPlayer(true, true, true, (w) =>
            {
                w.OnParametersPass(onInvite);
            }, onInstance);
        }
    }
}
