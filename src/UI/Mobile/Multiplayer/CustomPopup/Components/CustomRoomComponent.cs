/*
 * Drives the custom-game room panel. SetInfo shows a loading state, then joins the current room as
 * spectator or client; as host it either reuses a room that still exists or creates one with
 * default matching parameters. Once a room exists, its update event calls UpdateAll, which redraws
 * the player-count, win-mode, map, slot and spectator widgets from the room; when everyone is
 * ready, it hides the panel and fires the battle callback. Chooser, slot, button and hot-key
 * actions write into the room's matching parameters or slots and then call
 * CustomGameManager.SetDirty. Widget callbacks are attached on show, while room handlers are
 * attached in SetInfo or OnRoomCreated; UnregisterEvents removes both.
 */
using System;
using System.Linq;
using MW2.Database;
using MW2.Database.Map;
using MW2.Gameplay.Modules.Input;
using MW2.Managers;
using static MW2.Managers.Input.Manager;
using MW2.Managers.Multiplayer;
using MW2.Managers.SocialPlatforms;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Modules;
using UnityEngine.UI.Windows.Components;
using MW2.UI.Menu;
using MW2.Gameplay.Modules.Mods;
using MW2.UI.Input;
using MultiplayerCustomTab = MW2.UI.Menu.MultiplayerCustomTab;

namespace MW2.UI.Mobile.Multiplayer.CustomPopup.Components {
	public class CustomRoomComponent : WindowComponent {

		/// <summary>
		/// Shown together with the room controls once room data arrives, and hidden while loading
		/// or after the room is destroyed.
		/// </summary>
		public WindowComponent contentContainer;
		/// <summary>
		/// Visible from SetInfo until the first UpdateAll that runs while the window is visible.
		/// </summary>
		public WindowComponent loadingContainer;
		public WindowComponent changeMapButtonContainer;

		public PlayersChooserComponent playersChooser;
		public ModeChooserComponent modeChooser;
		public PlayerSlotsComponent playerSlots;

		/// <summary>
		/// Resolves goBattleButton in OnInit; if the linker or the button is absent, every
		/// battle-button step is skipped.
		/// </summary>
		public LinkerComponent goBattleButtonLinker;
		private ButtonComponent goBattleButton;
		public ButtonComponent changeMapButton;
		public ButtonComponent addSpectatorButton;

		/// <summary>
		/// Its ButtonComponent is hidden at each SetInfo, and its RepeatButtonComponent is shown
		/// after the room is destroyed.
		/// </summary>
		public LinkerComponentProxy errorContainer;
		
		public HotKeyComponent spectatorsAddHotKey;
		public HotKeyComponent modeHotKeyLeft;
		public HotKeyComponent modeHotKeyRight;
		public HotKeyComponent chooseMapHoyKey;
		/// <summary>
		/// Passed on to playerSlots at every slot refresh.
		/// </summary>
		public InputKey[] actionHotKeySlots;

		public ListComponent spectatorsList;
		
		/// <summary>
		/// Kept from SetInfo so the retry button in OnRoomDestroyed can call SetInfo again with the
		/// same callbacks.
		/// </summary>
		private Action onConnecting;
		private Action onConnected;
		/// <summary>
		/// These four come from SetCallbacks. The map, invite and battle actions invoke them
		/// without a null check, so SetCallbacks must run before any of those actions.
		/// </summary>
		private Action<Action<int>> onMapChooser;
		private Action<int, Action<IProfile, string>> onInvite;
		private Action<Action<IProfile, string>> onInviteSpectator;
		private Action onBattle;

		/// <summary>
		/// Used when a new room is created to preselect the player count and mode, and reused on
		/// retry.
		/// </summary>
		private int defaultPlayersCount;
		private Mode defaultMode;

		public override void OnInit() {

			base.OnInit();

			if (this.goBattleButtonLinker != null) {

				this.goBattleButtonLinker.Get(ref this.goBattleButton);

				if (this.goBattleButton != null) {

					this.goBattleButton.SetCallback(this.DoBattle);
					// The battle button stays hidden until SetInfo(room) shows it for a host or
					// client.
					this.goBattleButton.showOnStart = false;

				}
				
			}  

			// Slots, the spectator button and the list start hidden; UpdateAll shows them once a
			// room is drawn.
			this.playerSlots.showOnStart = false;
			this.addSpectatorButton.showOnStart = false;
			this.spectatorsList.showOnStart = false;

			this.changeMapButton.SetCallback(this.DoChangeMap);
			this.addSpectatorButton.SetCallback(this.DoAddSpectator);

		}

		/// <summary>
		/// Removes the handlers before disconnecting, so room events raised during the disconnect
		/// do not reach this component; the empty lambda ignores completion.
		/// </summary>
		public void Disconnect() {
			this.UnregisterEvents();
			MultiplayerManager.Disconnect(() => {}, true);
		}

		/// <summary>
		/// Widget callbacks are attached only while the panel is shown; on hide, UnregisterEvents
		/// also drops the room's update and destroy handlers.
		/// </summary>
		public override void OnShowBegin() {
			
			base.OnShowBegin();
			this.RegisterEvents();
			
		}

		public override void OnHideBegin() {
			
			base.OnHideBegin();
			this.UnregisterEvents();
			
		}

		/// <summary>
		/// Only the host gets the mode, map and spectator hot keys; for everyone else they are
		/// hidden with forced appearance parameters. Player-slot hot keys are applied in both
		/// cases.
		/// </summary>
		public void ApplyHotKeys() {

			var room = CustomGameManager.GetRoom();
			if (room != null && room.localClientType == MultiplayerCustomTab.ClientType.Host) {
				
				if (this.modeHotKeyLeft != null)
					this.modeHotKeyLeft.Apply();
				if (this.modeHotKeyRight != null)
					this.modeHotKeyRight.Apply();
				if (this.chooseMapHoyKey != null)
					this.chooseMapHoyKey.Apply();
				if (this.spectatorsAddHotKey != null)
					this.spectatorsAddHotKey.Apply();

				this.playerSlots.ApplyHotKeys();

			} else {

				var param = AppearanceParameters.Default().ReplaceForced(forced: true);
				if (this.modeHotKeyLeft != null)
					this.modeHotKeyLeft.Hide(param);
				if (this.modeHotKeyRight != null)
					this.modeHotKeyRight.Hide(param);
				if (this.chooseMapHoyKey != null)
					this.chooseMapHoyKey.Hide(param);
				if (this.spectatorsAddHotKey != null)
					this.spectatorsAddHotKey.Hide(param);

				this.playerSlots.ApplyHotKeys();

			}
			
		}

		public void SetCallbacks(Action<Action<int>> onMapChooser, Action<int, Action<IProfile, string>> onInvite, Action<Action<IProfile, string>> onInviteSpectator, Action onBattle) {
			this.onMapChooser = onMapChooser;
			this.onInvite = onInvite;
			this.onInviteSpectator = onInviteSpectator;
			this.onBattle = onBattle;
		}

		/// <summary>
		/// Runs once per connection attempt. It fires onConnecting, switches to the loading view,
		/// then branches on the client type. In every branch onConnected is invoked, on success and
		/// on failure alike.
		/// </summary>
		public void SetInfo(MultiplayerCustomTab.ClientType clientType, Action onConnecting, Action onConnected, int defaultPlayersCount = 2, Mode defaultMode = Mode.FFA) {

			this.onConnecting = onConnecting;
			this.onConnected = onConnected;
			this.defaultPlayersCount = defaultPlayersCount;
			this.defaultMode = defaultMode;

			onConnecting();

			this.contentContainer.Hide();
			this.playerSlots.Hide();
			this.addSpectatorButton.Hide();
			this.spectatorsList.Hide();
			
			this.loadingContainer.Show();
			this.errorContainer.Get<ButtonComponent>(forceSearch: false).Hide();
			
			// The spectator and client branches differ only in the type they set. GetRoom must
			// already return a room here; its update and destroy events are hooked, it is marked
			// dirty and drawn at once.
			if (clientType == MultiplayerCustomTab.ClientType.Spectator) {

				var room = CustomGameManager.GetRoom();
				room.SetClientType(clientType);
				room.RegisterUpdate(this.UpdateAll);
				room.RegisterDestroy(this.OnRoomDestroyed);
				room.SetDirty();

				this.UpdateAll();

				onConnected.Invoke();

			} else if (clientType == MultiplayerCustomTab.ClientType.Client) {
				
				var room = CustomGameManager.GetRoom();
				room.SetClientType(clientType);
				room.RegisterUpdate(this.UpdateAll);
				room.RegisterDestroy(this.OnRoomDestroyed);
				room.SetDirty();

				this.UpdateAll();

				onConnected.Invoke();

			} else if (clientType == MultiplayerCustomTab.ClientType.Host) {
				
				this.contentContainer.Hide();
				this.playerSlots.Hide();
				this.addSpectatorButton.Hide();
				this.spectatorsList.Hide();
				
				this.loadingContainer.Show();
				this.errorContainer.Get<ButtonComponent>(forceSearch: false).Hide();

				// If CustomGameManager still reports a room when the destroy callback runs, that
				// room is reused without setting its client type; otherwise a new room is created.
				CustomGameManager.DestroyCurrentRoom(() => {

					if (CustomGameManager.IsInRoom() == true) {

						var room = CustomGameManager.GetRoom();
						room.RegisterUpdate(this.UpdateAll);
						room.RegisterDestroy(this.OnRoomDestroyed);
						room.SetDirty();

						this.UpdateAll();

						onConnected.Invoke();

					} else {
						
						// New rooms always start as FFA with the Conquest win mode.
						// defaultPlayersCount sets the size here, while defaultMode is applied
						// later in OnRoomCreated.
						var parameters = new Managers.Multiplayer.MultiplayerManager.Matching.Parameters();
						parameters.emulator = OfflineManager.IsOfflineMode();
						parameters.SetMode(Mode.FFA);
						parameters.SetWinMode(ModType.Conquest);
						parameters.playersCount = defaultPlayersCount;
						parameters.matcher = 1;

						// The failure callback drops the room, disconnects and shows the retry
						// view, the same as the fallback branch for other client types.
						CustomGameManager.CreateRoom(parameters, this.OnRoomCreated, () => {
							
							CustomGameManager.DestroyCurrentRoom(null);
							this.Disconnect();
							this.OnRoomDestroyed();

							onConnected.Invoke();

						});

					}

				});

			} else {
				
				// Any client type other than the three above goes straight to the failure path.
				CustomGameManager.DestroyCurrentRoom(null);
				this.Disconnect();
				this.OnRoomDestroyed();

				onConnected.Invoke();
				
			}

		}

		/// <summary>
		/// The success path of CreateRoom. The creator becomes host and is seated in slot 0 with
		/// the hero, level and skins from local profile 0; then the view is drawn and the defaults
		/// are applied.
		/// </summary>
		private void OnRoomCreated() {

			var room = CustomGameManager.GetRoom();

			var parameters = room.matchingParameters;
			parameters.FillForRatingMatch();
			parameters.emulator = OfflineManager.IsOfflineMode();
			
			room.SetClientType(MultiplayerCustomTab.ClientType.Host);
			room.RegisterUpdate(this.UpdateAll);
			room.RegisterDestroy(this.OnRoomDestroyed);
			
			room.SetMeAsHost();
			
			var myProfile = SocialUtils.GetActive().GetLocalProfile(0);
			room.GetSlot(0).Fill(new Managers.Multiplayer.MultiplayerManager.Matching.Result.PlayerConnectionInfo.UserInfo(myProfile, myProfile.heroClientId, myProfile.GetHeroItem().level, myProfile.GetSkinIndex(myProfile.heroClientId), myProfile.GetSkinBuildingIndex(myProfile.heroClientId)));

			this.UpdateAll();

			// Clicks the preset whose count and mode equal the defaults, so the count, mode and
			// first fitting map go through ApplyPlayersChanged. This only works if RegisterEvents
			// has already set the chooser callback, and only for the host.
			if (this.playersChooser != null) {

				var index = System.Array.IndexOf(this.playersChooser.items, this.playersChooser.items.FirstOrDefault(x => x.playersCount == this.defaultPlayersCount && x.mode == this.defaultMode));
				this.playersChooser.OnClick(index);

			} else {
				
				this.ApplyPlayersChanged(this.defaultPlayersCount, this.defaultMode);

			}                       
			
			// set default win mode
			this.modeChooser.OnClick(0);

			onConnected.Invoke();
			
		}

		/// <summary>
		/// The room update handler. Unity's overloaded equality makes this == null true for a
		/// destroyed component that is still registered with the room. Nothing is drawn while the
		/// window is hidden.
		/// </summary>
		private void UpdateAll() {

			if (this == null || this.GetWindow() == null || this.GetWindow().IsVisible() == false) return;
			
			this.contentContainer.Show();
			this.playerSlots.Show();
			this.addSpectatorButton.Show();
			this.spectatorsList.Show();
			
			this.loadingContainer.Hide();
			
			// The console-keys action is shown while room controls are up, and hidden again in
			// OnRoomDestroyed.
			var consoleKeys = this.GetWindow().GetModule<NoConsoleKeys>();
			if (consoleKeys != null) consoleKeys.ShowAction();

			var room = CustomGameManager.GetRoom();
			this.SetInfo(room);
			
		}

		/// <summary>
		/// Shows the error view. Its repeat button always retries as host with the stored callbacks
		/// and defaults, whatever client type was first used.
		/// </summary>
		private void OnRoomDestroyed() {

			if (this == null) return;
			
			this.contentContainer.Hide();
			this.loadingContainer.Hide();
			this.playerSlots.Hide();
			this.addSpectatorButton.Hide();
			this.spectatorsList.Hide();
			
			this.errorContainer.Get<MW2.UI.Mobile.Components.RepeatButtonComponent>(forceSearch: false).Show();
			this.errorContainer.Get<MW2.UI.Mobile.Components.RepeatButtonComponent>(forceSearch: false).SetCallback(() => {

				this.SetInfo(MultiplayerCustomTab.ClientType.Host, this.onConnecting, this.onConnected, this.defaultPlayersCount, this.defaultMode);

			});
			
			var consoleKeys = this.GetWindow().GetModule<NoConsoleKeys>();
			if (consoleKeys != null) consoleKeys.HideAction();

		}

		/// <summary>
		/// Mode hot keys act only on press, not on release. The map hot key calls
		/// changeMapButton.Click, so it takes the same path as tapping that button.
		/// </summary>
		public void RegisterEvents() {
			
			if (this.playersChooser != null)
				this.playersChooser.SetCallback(this.ApplyPlayersChanged);
			this.modeChooser.SetCallback(this.ApplyModeChanged);
			this.playerSlots.SetCallbacks(this.DoInviteUser, this.ApplyDropSlot, this.ApplySwitchSlots);
			
			if (this.modeHotKeyLeft != null)
				this.modeHotKeyLeft.SetCallback((Vector2 delta, bool pressed) => {

					if (pressed == true) {
						this.modeChooser.MoveLeft();
					}
					
				});
			if (this.modeHotKeyRight != null)
				this.modeHotKeyRight.SetCallback((Vector2 delta, bool pressed) => {

					if (pressed == true) {
						this.modeChooser.ModeRight();
					}
					
				});
			if (this.chooseMapHoyKey != null)
				this.chooseMapHoyKey.SetCallback((Vector2 delta, bool pressed) => {

					if (pressed == true) {
						this.changeMapButton.Click();
					}
					
				});
			if (this.spectatorsAddHotKey != null)
				this.spectatorsAddHotKey.SetCallback(this.OnAddSpectator);

		}

		private void OnAddSpectator(Vector2 dir, bool pressed) {
			
			if (pressed == false) return;
			
			this.DoAddSpectator();
			
		}

		/// <summary>
		/// Hot-key callbacks set in RegisterEvents are not cleared here. Room handlers are removed
		/// only if a room still exists.
		/// </summary>
		public void UnregisterEvents() {
			
			if (this.playersChooser != null)
				this.playersChooser.SetCallback(null);
			this.modeChooser.SetCallback(null);
			this.playerSlots.SetCallbacks();
			
			var room = CustomGameManager.GetRoom();
			if (room != null) {

				room.UnregisterUpdate(this.UpdateAll);
				room.UnregisterDestroy(this.OnRoomDestroyed);

			}

		}

		/// <summary>
		/// Each Apply method edits GetRoom's room in place and then calls
		/// CustomGameManager.SetDirty; none checks for a missing room.
		/// </summary>
		public void ApplySwitchSlots(int fromSlotIndex, int toSlotIndex) {

			var room = CustomGameManager.GetRoom();
			room.SwitchSlots(fromSlotIndex, toSlotIndex);
			CustomGameManager.SetDirty();

		}

		public void ApplyDropSlot(int slotIndex) {

			var room = CustomGameManager.GetRoom();
			room.DropSlot(slotIndex);
			CustomGameManager.SetDirty();

		}

		public void ApplyModeChanged(ModeChooserComponent.Item item) {
			
			var room = CustomGameManager.GetRoom();
			room.matchingParameters.SetWinMode(item.modType);
			CustomGameManager.SetDirty();
			
		}

		public void ApplyPlayersChanged(PlayersChooserComponent.Item item) {
			
			this.ApplyPlayersChanged(item.playersCount, item.mode);
			
		}

		/// <summary>
		/// Changing the size or mode also resets the map to the first one MapsManager returns for
		/// that pair; First throws if the list is empty.
		/// </summary>
		public void ApplyPlayersChanged(int playersCount, Mode mode) {

			var room = CustomGameManager.GetRoom();
			room.matchingParameters.playersCount = playersCount;
			room.matchingParameters.SetMode(mode);
			room.matchingParameters.mapId = MapsManager.GetMapsForMatching(playersCount, mode).First().id;
			
			CustomGameManager.SetDirty();

		}

		public void ApplyMapChanged(int mapId) {

			var room = CustomGameManager.GetRoom();
			room.matchingParameters.mapId = mapId;
			CustomGameManager.SetDirty();
			
		}

		/// <summary>
		/// A full redraw from the room state. Spectators never see the battle button. Because
		/// UpdateAll calls this on every room update, the all-ready check runs after each change;
		/// once it holds, handlers are removed, the panel hides and onBattle fires.
		/// </summary>
		public void SetInfo(CustomGameManager.Room room) {

			this.UpdatePlayersChooser(room);
			this.UpdateMode(room);
			this.UpdateMaps(room);
			this.UpdatePlayerSlots(room);
			this.UpdateSpectators(room);

			if (this.goBattleButton != null) {
				
				this.goBattleButton.ShowHide(room.localClientType != MultiplayerCustomTab.ClientType.Spectator);
				
			}

			if (CustomGameManager.GetRoom().IsAllReady() == true) {

				this.UnregisterEvents();
				this.Hide();
				
				this.onBattle.Invoke();

			}

		}

		public void UpdatePlayersChooser(CustomGameManager.Room room) {

			if (this.playersChooser != null) {
				this.playersChooser.SetInfo(room);
			}

		}

		public void UpdateMode(CustomGameManager.Room room) {
			
			this.modeChooser.SetInfo(room);
			
		}

		/// <summary>
		/// Skipped until the room has a matching result with a positive player count. The host gets
		/// an enabled map button and its container shown; others see the room's map with the button
		/// disabled and its container hidden.
		/// </summary>
		public void UpdateMaps(CustomGameManager.Room room) {
			
			if (room.matchingResult != null && room.matchingResult.players > 0) {

				if (room.IsHost() == true) {

					var maps = MapsManager.instance.GetMaps((x) => {

						var players = x.GetPlayers();
						// A map qualifies only if its player count matches and it has more
						// positions than the highest occupied slot index, so no seated player
						// loses a slot. Mode.Any matches any mode.
						return players.Count == room.matchingResult.players && (room.matchingResult.mode == Mode.Any || x.preferences.HasMode(room.matchingResult.mode)) && x.preferences.multiplayer && players.Count > CustomGameManager.GetLastOccupiedSlotIndex();

					});
					// With no qualifying map, the host's button is left as it was.
					if (maps.Length > 0) {
						
						var mapId = room.matchingResult.mapId;
						// For example, with mapId 0 the host sees maps[0]. A non-zero mapId is
						// shown even if that map is not among the qualifying ones.
						if (mapId == 0) mapId = maps[0].mapId;
						
						var mapBaseInfo = MapsManager.instance.LoadMap(mapId,
							callback: null,
							onFailed: null,
							AIComplexity.Any,
							MW2.Gameplay.Battle.Mode.Default
						);
						
						this.changeMapButton.SetImage(mapBaseInfo.preferences.preview);
						this.changeMapButton.SetText(mapBaseInfo.title);
						this.changeMapButton.SetEnabled();

						if (this.changeMapButtonContainer != null) {

							this.changeMapButtonContainer.Show();

						}
						
					}
					
				} else {
					
					var mapBaseInfo = MapsManager.instance.LoadMap(room.matchingResult.mapId,
						callback: null,
						onFailed: null,
						AIComplexity.Any,
						MW2.Gameplay.Battle.Mode.Default
					);
					if (mapBaseInfo != null) {

						this.changeMapButton.SetImage(mapBaseInfo.preferences.preview);
						this.changeMapButton.SetText(mapBaseInfo.title);
						this.changeMapButton.SetDisabled();

						if (this.changeMapButtonContainer != null) {

							this.changeMapButtonContainer.Hide();

						}
						
					}
					
				}
				
			}

		}

		public void UpdatePlayerSlots(CustomGameManager.Room room) {

			this.playerSlots.SetInfo(room, room.localClientType == MultiplayerCustomTab.ClientType.Host, actionHotKeySlots);
			
		}

		/// <summary>
		/// Rebuilds the list between BeginLoad and EndLoad, with one text item per entry in
		/// room.spectators, and shows GetSpectatorsCount on the add button.
		/// </summary>
		public void UpdateSpectators(CustomGameManager.Room room) {
			
			if (room == null || this.spectatorsList == null) return;

			this.spectatorsList.BeginLoad();
			this.spectatorsList.SetItems(room.spectators.Length, (TextComponent item, int index) => {

				item.SetText(room.spectators[index].name);
				item.Show();

			});
			this.spectatorsList.EndLoad();
			
			this.addSpectatorButton.SetValue(room.GetSpectatorsCount());

		}

		/// <summary>
		/// Toggles ready only when no slot is empty. JoystickInputModule.lastPlayerInputIndex is
		/// passed to ToggleReadyState, so the most recent input source decides whose state flips.
		/// </summary>
		public void DoBattle() {

			var room = CustomGameManager.GetRoom();
			if (room != null && room.IsAnySlotEmpty() == false) {
				var playerInputIndex = JoystickInputModule.lastPlayerInputIndex;
				room.ToggleReadyState(playerInputIndex);
			}

		}

		/// <summary>
		/// onMapChooser receives a continuation, and the chosen map id is written to the room only
		/// when the chooser calls it.
		/// </summary>
		public void DoChangeMap() {
			
			this.onMapChooser(mapId => {
				
				this.ApplyMapChanged(mapId);
				
			});
			
		}

		public void DoAddSpectator() {
			
			this.onInviteSpectator((profile, customUserId) => {

				CustomGameManager.SendSpectatorInvite(profile, customUserId);
				
			});
			
		}

		/// <summary>
		/// A profile with a negative serverUserId is treated as a bot and seated through InviteBot;
		/// any other profile gets an invite for that slot.
		/// </summary>
		public void DoInviteUser(int slotIndex) {
			
			this.onInvite(slotIndex, (profile, customUserId) => {

				if (profile.serverUserId < 0L) {

					CustomGameManager.InviteBot(profile as IBotProfile, slotIndex);

				} else {

					CustomGameManager.SendInvite(profile, slotIndex, customUserId);

				}
				
			});
			
		}

	}

}
