namespace MW2.UI.Gameplay.Gameplay {

    using MW2.UI.EditorTools.EditorHUD;
    using MW2.UI.Functions.InfoFunction.Info;
    using MW2.UI.Gameplay.GameplayBackground;
    using MW2.UI.Gameplay.HUD;
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Plugins.Flow;
    using UnityEngine.UI.Windows.Plugins.Localization;

    /// <summary>
    /// Flows of the battle screen: its background and HUD windows, the map editor HUD and the
    /// message shown after a disconnect. Flow ids of the lost flow graph are 0.
    /// </summary>
    public class GameplayScreenBase : GameplayContainer {

        /// <summary>
        /// Text of the disconnect message.
        /// </summary>
        public LocalizationKey keyDisconnected;

        public virtual GameplayBackgroundScreen FlowGameplayBackground() {

            return WindowSystemFlow.DoFlow<GameplayBackgroundScreen>(this, 0, 0, false, false, null, null, false);

        }

        public virtual HUDScreen FlowHUD() {

            return WindowSystemFlow.DoFlow<HUDScreen>(this, 0, 0, false, false, null, null, false);

        }

        public virtual EditorHUDScreen FlowEditorHUD() {

            return WindowSystemFlow.DoFlow<EditorHUDScreen>(this, 0, 0, false, false, null, null, false);

        }

        /// <summary>
        /// Tells the player the connection to the match was lost.
        /// </summary>
        public virtual InfoScreen FlowFunctionOnDisconnectFunction() {

            var item = FlowSystem.GetAttachItem(0, 0);
            var newWindow = WindowSystem.Show<InfoScreen>(null, item, w => w.OnParametersPass(MessageType.WARNING, this.keyDisconnected));
            WindowSystem.OnDoTransition(item.index, 0, 0, false);
            return newWindow;

        }

    }

}
