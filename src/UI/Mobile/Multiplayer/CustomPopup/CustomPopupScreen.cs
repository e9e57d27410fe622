/*
 * A popup window that hosts the custom-room component. On show, it connects the room to a map
 * chooser, a friends picker (used both for a single slot and without a slot) and a hero chooser.
 * Each picker hides its own window after a choice and passes the result back. Two callbacks let
 * the room lock the back button and back action and then restore them. Closing destroys the
 * current room and disconnects the component.
 */
using MW2.Database;
using MW2.Database.Managers;
using MW2.Database.Map;
using MW2.Managers;
using MW2.Managers.Input;
using MW2.Managers.Multiplayer;
using MW2.UI.Menu;
using MW2.UI.Mobile.Common.Friends;
using MW2.UI.Mobile.Multiplayer.CustomPopup.Components;
using MW2.UI.Mobile.Multiplayer.HeroChooser;
using MW2.UI.Mobile.Multiplayer.MapsChooser;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Events;
using UnityEngine.UI.Windows.Plugins.Localization;
using UnityEngine.UI.Windows.Types;
using UnityEngine.UI.Windows.Utilities;
using MultiplayerCustomTab = MW2.UI.Menu.MultiplayerCustomTab;

namespace MW2.UI.Mobile.Multiplayer.CustomPopup 
{
	public class CustomPopupScreen : CustomPopupScreenBase 
	{
		private ButtonComponent backButton;

		private CustomRoomComponent customRoomComponent;

        /// <summary>
        /// Set through OnParametersPass, so it has to arrive before the window shows, because
        /// UpdateAll passes it on.
        /// </summary>
        private MultiplayerCustomTab.ClientType clientType;

        public void OnParametersPass(MultiplayerCustomTab.ClientType clientType) {
            this.clientType = clientType;
        }

		public override void OnInit()
		{
			base.OnInit();

            this.GetLayoutComponent(out backButton);
            backButton.SetCallback(events.backButtonBehaviour.Call);
            // The back button starts hidden and appears only when the room component calls the
            // restore callback.
            backButton.showOnStart = false;
			this.GetLayoutComponent(out customRoomComponent);
		}

		public override void OnBackButtonAction()
		{
			base.OnBackButtonAction();

			// Leaving by the back button always tears the room down.
			DoClose();
		}

		public override void OnShowBegin()
		{
			base.OnShowBegin();

			UpdateAll();
		}

        public void UpdateAll() {
            customRoomComponent.SetCallbacks((callback) => {
                CustomGameManager.Room room = CustomGameManager.GetRoom();

                // Only maps that fit the room's player count and mode are offered.
                MW2.Managers.Multiplayer.MultiplayerManager.Matching.Parameters.Map[] maps = MapsManager.GetMapsForMatching(room.matchingParameters.playersCount, room.matchingParameters.GetMode());

                // window is declared before Show so the pick lambda, which runs later, can hide
                // the window that Show returned.
                WindowBase window = null;
                window = WindowSystem.Show<MapsChooserScreen>((x) => {
                    x.OnParametersPass(maps, (mapId) => {
                        window.Hide();
                        callback(mapId);
                    });
                });
            }, (slotIndex, callback) => {
                WindowBase window = null;
                window = WindowSystem.Show<FriendsScreen>((x) => {
                    x.OnParametersPass((profile, customUserId) => {
                        window.Hide();
                        callback(profile, customUserId);
                    }, MW2.Managers.CustomGameManager.GetRoom().GetInvitedUserIds());
                });
            }, (callback) => {
                WindowBase window = null;
                window = WindowSystem.Show<FriendsScreen>((x) => {
                    x.OnParametersPass((profile, customUserId) => {
                        window.Hide();
                        callback(profile, customUserId);
                    }, MW2.Managers.CustomGameManager.GetRoom().GetInvitedUserIds());
                });
            }, () => {
                WindowSystem.Show<HeroChooserScreen>();
            });
            customRoomComponent.SetInfo(clientType, () => {
                
                // While the room is locked, the back action does nothing and the button is hidden.
                events.backButtonBehaviour.backAction = BackButtonBehaviour.BackAction.None;
                backButton.Hide();
            }, () => {
                events.backButtonBehaviour.backAction = BackButtonBehaviour.BackAction.HideCurrentWindow;
                backButton.Show();
            },
            2,
            Mode.COOP);
        }

        public void DoClose() {
			CustomGameManager.DestroyCurrentRoom();
            customRoomComponent.Disconnect();
        }

    }
}
