/*
 * Runs the local multiplayer room screen, where the host sets up a custom room before hero
 * selection. The caller passes the client type and, optionally, a player count and game mode. On
 * show these go to the room component, together with callbacks for choosing a map, inviting into a
 * slot, picking a friend and moving on to hero selection. Input and room destroy events are wired
 * only once the component reports it is ready. Backing out or losing the room hides the local
 * multiplayer windows and returns to the main console.
 */
using MW2.Database.Map;
using MW2.Managers;
using MW2.UI.BattlePreparing;
using MW2.UI.BattlePreparing.Waiting;
using MW2.UI.Consoles.Common.Friends;
using MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection;
using MW2.UI.Menu;
using MW2.UI.Mobile.Multiplayer.CustomPopup.Components;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Events;
using UnityEngine.UI.Windows.Modules;
using MW2.UI.Menu.MultiplayerCustomTab;

namespace MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerMain {
    public class LocalMultiplayerMainScreen : LocalMultiplayerMainScreenBase, IConsoleSelector {


        private MW2.UI.Mobile.Multiplayer.CustomPopup.Components.CustomRoomComponent customRoomComponent;

        private int players;
        private MW2.Database.Map.Mode mode;
        private MW2.UI.Menu.MultiplayerCustomTab.ClientType clientType;

        /// <summary>
        /// Players 0 and Mode.Any are passed to the room component when no player count or mode is
        /// given.
        /// </summary>
        public void OnParametersPass(MW2.UI.Menu.MultiplayerCustomTab.ClientType clientType) {
            this.players = 0;
            this.mode = MW2.Database.Map.Mode.Any;
            this.clientType = clientType;
        }

        public void OnParametersPass(int players, MW2.Database.Map.Mode mode, MW2.UI.Menu.MultiplayerCustomTab.ClientType clientType) {
           this.players = players;
           this.mode = mode;
           this.clientType = clientType;
       }

        public override void OnInit() {

            base.OnInit();

            this.GetLayoutComponent(out this.customRoomComponent);

        }

        public override void OnBackButtonAction() {

            base.OnBackButtonAction();

            // The room is destroyed and the component disconnected before leaving, so
            // OnDestroyRoom only has to change windows.
            MW2.Managers.CustomGameManager.DestroyCurrentRoom();
            this.customRoomComponent.Disconnect();
            
            this.OnDestroyRoom();

        }

        public override void OnShowBegin() {

            base.OnShowBegin();

            // Events are not registered here; RegisterEvents runs only in the ready callback given
            // to the room component.
            this.UpdateAll();

        }

        public override void OnHideBegin() {

            base.OnHideBegin();

            this.UnregisterEvents();

        }

        public IWindowNavigation GetNavigationDefault() {
            // No default navigation item, so AddSelector gets null.
            return null;
        }

        public void RegisterEvents() { 

            var room = MW2.Managers.CustomGameManager.GetRoom();
            if (room != null) {

                room.RegisterDestroy(this.OnDestroyRoom);

            }

        }

        public void UnregisterEvents() {

            var room = MW2.Managers.CustomGameManager.GetRoom();
            if (room != null) {

                room.UnregisterDestroy(this.OnDestroyRoom);

            }
        }

        public void DoClose() {

            MW2.Managers.Multiplayer.MultiplayerManager.Disconnect(() => {
                MW2.Managers.CustomGameManager.DestroyCurrentRoom();
            });
        }

        private void OnDestroyRoom() {

            // Hides the LocalMultiplayerContainer windows, passing this screen, before moving to
            // the main console.
            WindowSystem.HideAll<LocalMultiplayerContainer>(this, null);
            
            this.FlowHideMainConsole();

        }

        public void UpdateAll() { 

            this.customRoomComponent.SetCallbacks(
                callback => {

                    var room = MW2.Managers.CustomGameManager.GetRoom();
                    // Only maps matching the room's player count and mode are offered; the chosen
                    // map id goes back through the component's callback.
                    var requestedMaps = MW2.Managers.MapsManager.GetMapsForMatching(room.matchingParameters.playersCount, room.matchingParameters.GetMode());

                    this.FlowMapsChooser(requestedMaps, mapId => {
                        
                        callback(mapId);

                    });

                },
                (slotIndex, callback) => {

                    // Already invited user ids are passed along so the slot invite flow knows who
                    // has been invited.
                    this.FlowSlotInvite(slotIndex, CustomGameManager.GetRoom().GetInvitedUserIds(), (profile, customUserId) => {
                        
                        callback(profile, customUserId);

                    });

                },
                callback => {

                    // Assigned from Show's result; the lambda reads it later, when a friend is
                    // picked, to hide that friends screen before passing on the choice.
                    WindowBase instance = null;
                    instance = WindowSystem.Show<MW2.UI.Consoles.Common.Friends.FriendsScreen>((x) => {

                        x.OnParametersPass((MW2.Managers.SocialPlatforms.IProfile profile, string customUserId) => {

                            instance.Hide();
                            callback(profile, customUserId);

                        }, CustomGameManager.GetRoom().GetInvitedUserIds());

                    });
                    
                },
                () => {
						

                    // The fourth callback moves on to local hero selection.
                    this.FlowHideLocalMultiplayerHeroSelection();

                }
            );

            this.customRoomComponent.SetInfo(this.clientType, () => {
                
                // The first callback disables the back button.
                this.events.backButtonBehaviour.backAction = BackButtonBehaviour.BackAction.None;

            }, () => {

                // In the ready callback, back hides this window again, room destroy is subscribed,
                // and input is wired.
                this.events.backButtonBehaviour.backAction = BackButtonBehaviour.BackAction.HideCurrentWindow;

                this.RegisterEvents();

                var consoleKeys = this.GetModule<ConsoleKeys>();
                if (consoleKeys != null) {
    			        
    					     consoleKeys.Clear(true);

    					     var room = MW2.Managers.CustomGameManager.GetRoom();
    					     if (room != null && room.localClientType != ClientType.Spectator) {

							  consoleKeys.AddAction(side => {

							      // If the error container's button is visible, Action clicks it;
							      // otherwise Action starts the battle.
							      var buttonDoBattle = this.customRoomComponent.errorContainer.Get<UnityEngine.UI.Windows.Components.ButtonComponent>();
							      if (buttonDoBattle.IsVisible() == true) {

							          buttonDoBattle.Click();

							      } else {

								       this.customRoomComponent.DoBattle();

							      }

							});

					     }
						  
					     consoleKeys.AddBackButton(null);
						
						  consoleKeys.RegisterInput(() => {

						      this.customRoomComponent.ApplyHotKeys();
						      // Controller input also gets a horizontal selector; both modes
						      // reapply the component's hot keys.
						      consoleKeys.AddSelector(this.GetNavigationDefault(), ConsoleKeys.Axis.Horizontal);
						
							});

					     consoleKeys.RegisterNoInput(() => {
						
						      this.customRoomComponent.ApplyHotKeys();
						
							});
						
					     consoleKeys.ChangeInput();


                }

                var noConsoleKeys = this.GetModule<NoConsoleKeys>();
					 if (noConsoleKeys != null) {

					     var room = MW2.Managers.CustomGameManager.GetRoom();
					     // As with controller input, spectators get no action callback, so they
					     // cannot start the battle.
					     if (room.localClientType != ClientType.Spectator) {

						      noConsoleKeys.SetActionCallback(this.customRoomComponent.DoBattle);

					     }
						  noConsoleKeys.SetBackCallback(null);

					}

            }, this.players, this.mode);
            
        }

	}

}
