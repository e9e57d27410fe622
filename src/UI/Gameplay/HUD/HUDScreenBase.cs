namespace MW2.UI.Gameplay.HUD {

    using MW2.UI.Menu.PopupMenu;
    using UnityEngine.UI.Windows;

    /// <summary>
    /// Flows of the battle HUD. Flow ids of the lost flow graph are 0.
    /// </summary>
    public class HUDScreenBase : GameplayContainer {

        /// <summary>
        /// Opens the pause/quit menu over the HUD; pause stops the battle while it is open.
        /// </summary>
        public virtual PopupMenuScreen FlowPopupMenu(PopupMenuScreen.Variant variant, bool pause) {

            return WindowSystemFlow.DoFlow<PopupMenuScreen>(this, 0, 0, false, false, w => w.OnParametersPass(variant, pause), null, false);

        }

    }

}
