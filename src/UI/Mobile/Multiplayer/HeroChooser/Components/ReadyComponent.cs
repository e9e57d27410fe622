/*
 * Ready button area of the hero chooser. SetCallbacks resolves the button through
 * readyButtonLinker and attaches the ready handler. SetInfo hides the button for spectators and
 * does nothing once startedContainer is visible.
 */
using System;
using MW2.Managers;
using MW2.UI.Menu;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine;
using MultiplayerCustomTab = MW2.UI.Menu.MultiplayerCustomTab;

namespace MW2.UI.Mobile.Multiplayer.HeroChooser.Components
{
    public class ReadyComponent : WindowComponent
    {
        public WindowComponent startedContainer;
        public LinkerComponent readyButtonLinker;

        private ButtonComponent readyButton;

        public CanvasGroup canvasGroup;
            
        public void SetInfo()
        {
            // Once the started container is visible, the button's visibility is no longer changed.
            if (this.startedContainer.IsVisibleSelf() == true)
            {
                return;
            }

            var room = CustomGameManager.GetRoom();
            this.readyButton.ShowHide(room.localClientType != MultiplayerCustomTab.ClientType.Spectator);
        }

        /// <summary>
        /// This is what fills readyButton, so it has to run before SetInfo.
        /// </summary>
        public void SetCallbacks(Action onReady, Action doReadyForce)
        {
            this.readyButtonLinker.Get(out this.readyButton);
            this.readyButton.SetCallback(onReady);
        }
    }
}
