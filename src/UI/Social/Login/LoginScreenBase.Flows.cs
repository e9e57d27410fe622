namespace MW2.UI.Social.Login
{
    using System;
    using MW2.Database;
    using MW2.UI.Consoles.MainConsole;
    using MW2.UI.Functions.AreYouSureFunction.AreYouSure;
    using MW2.UI.Functions.InfoFunction.Info;
    using MW2.UI.Menu.NotificationsReceiver;
    using MW2.UI.Other.InfoPopup;
    using MW2.UI.Social.GuestLogin;
    using MW2.UI.TvOS.Main;
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Plugins.Flow;
    using UnityEngine.UI.Windows.Plugins.Localization;

    /// <summary>
    /// Flows of the login screen. Flow ids of the lost flow graph are 0.
    /// </summary>
    public partial class LoginScreenBase
    {
        /// <summary>
        /// Opens the window that shows incoming notifications; this screen stays.
        /// </summary>
        public virtual NotificationsReceiverScreen FlowNotificationsReceiver()
        {
            return WindowSystemFlow.DoFlow<NotificationsReceiverScreen>(this, 0, 0, false, false, null, null, false);
        }

        /// <summary>
        /// The busy overlay shown over this screen while logging in.
        /// </summary>
        public virtual GuestLoginScreen FlowGuestLogin()
        {
            return WindowSystemFlow.DoFlow<GuestLoginScreen>(this, 0, 0, false, false, null, null, false);
        }

        /// <summary>
        /// tvOS main screen; this screen is hidden.
        /// </summary>
        public virtual MainScreen FlowHideMain()
        {
            return WindowSystemFlow.DoFlow<MainScreen>(this, 0, 0, true, false, null, null, false);
        }

        /// <summary>
        /// Consoles hub; this screen is hidden.
        /// </summary>
        public virtual MainConsoleScreen FlowHideMainConsole()
        {
            return WindowSystemFlow.DoFlow<MainConsoleScreen>(this, 0, 0, true, false, null, null, false);
        }

        public virtual InfoPopupScreen FlowInfoPopup(InfoPopupSourceInfo info)
        {
            return WindowSystemFlow.DoFlow<InfoPopupScreen>(this, 0, 0, false, false, w => w.OnParametersPass(info), null, false);
        }

        public class FlowFunctionAreYouSureFunctionRoutes : WindowRoutes
        {
            public FlowFunctionAreYouSureFunctionRoutes(IFunctionIteration window, int index) : base(window, index) { }
        }

        /// <summary>
        /// Asks the question; onFunctionEnds runs only when the player confirms.
        /// </summary>
        public virtual AreYouSureScreen FlowFunctionAreYouSureFunction(Action<FlowFunctionAreYouSureFunctionRoutes> onFunctionEnds, LocalizationKey question, LocalizationKey yes, LocalizationKey no)
        {
            var item = FlowSystem.GetAttachItem(0, 0);
            var newWindow = WindowSystem.Show<AreYouSureScreen>(w =>
            {
                if (onFunctionEnds != null)
                {
                    WindowSystem.RegisterFunctionCallback(w, index => onFunctionEnds(new FlowFunctionAreYouSureFunctionRoutes(w, index)));
                }
            }, item, w => w.OnParametersPass(question, yes, no));
            WindowSystem.OnDoTransition(item.index, 0, 0, false);
            return newWindow;
        }

        /// <summary>
        /// Shows an error or a message; the caller watches the returned window itself.
        /// </summary>
        public virtual InfoScreen FlowFunctionInfoFunction(MessageType type, LocalizationKey text)
        {
            var item = FlowSystem.GetAttachItem(0, 0);
            var newWindow = WindowSystem.Show<InfoScreen>(null, item, w => w.OnParametersPass(type, text));
            WindowSystem.OnDoTransition(item.index, 0, 0, false);
            return newWindow;
        }
    }
}
