/*
 * Hooks a quit button that hides this component, disconnects from the multiplayer server and quits
 * the current battle once the disconnect completes.
 */
using MW2.Managers.Multiplayer;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.Gameplay.HUD.Components
{
    public class QuitComponent : WindowComponent
    {
        public ButtonComponent quitButton;

        public override void OnInit()
        {
            base.OnInit();

            // Callbacks are hooked only in play mode, not in the editor.
            if (Application.isPlaying == false) return;

            this.quitButton.SetCallback(this.OnQuit);
        }

        private void OnQuit()
        {
            this.Hide();

            MultiplayerManager.SetOnDisconnectFromServer(null);
            MultiplayerManager.Disconnect(() => {
                Battle.current.Quit(true);
            }, noCheck: true);
        }
    }
}
