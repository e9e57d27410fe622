namespace MW2.UI.Other.MainLoader
{
    using System;
    using MW2.UI.Functions.InfoFunction.Info;
    using MW2.UI.Social.Login;
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Plugins.Flow;
    using UnityEngine.UI.Windows.Plugins.Localization;

    /// <summary>
    /// Flows of the loader: the info function (messages during loading) and the login screen,
    /// which replaces the loader. Flow ids of the lost flow graph are 0.
    /// </summary>
    public class MainLoaderScreenBase : Container
    {
        public class FlowFunctionInfoFunctionRoutes : WindowRoutes
        {
            public FlowFunctionInfoFunctionRoutes(IFunctionIteration window, int index) : base(window, index) { }
        }

        /// <summary>
        /// Shows the message; onFunctionEnds runs when the info window returns.
        /// </summary>
        public virtual InfoScreen FlowFunctionInfoFunction(Action<FlowFunctionInfoFunctionRoutes> onFunctionEnds, MessageType type, LocalizationKey text)
        {
            return this.INTERNAL_FlowFunctionInfoFunction(onFunctionEnds, w => w.OnParametersPass(type, text));
        }

        private InfoScreen INTERNAL_FlowFunctionInfoFunction(Action<FlowFunctionInfoFunctionRoutes> onFunctionEnds, Action<InfoScreen> onParametersPassCall)
        {
            var item = FlowSystem.GetAttachItem(0, 0);
            var newWindow = WindowSystem.Show<InfoScreen>(w =>
            {
                if (onFunctionEnds != null)
                {
                    WindowSystem.RegisterFunctionCallback(w, index => onFunctionEnds(new FlowFunctionInfoFunctionRoutes(w, index)));
                }
            }, item, onParametersPassCall);
            WindowSystem.OnDoTransition(item.index, 0, 0, false);
            return newWindow;
        }

        /// <summary>
        /// Opens the login screen and hides the loader.
        /// </summary>
        public virtual LoginScreen FlowHideLogin()
        {
            return WindowSystemFlow.DoFlow<LoginScreen>(this, 0, 0, true, false, null, null, false);
        }
    }
}
