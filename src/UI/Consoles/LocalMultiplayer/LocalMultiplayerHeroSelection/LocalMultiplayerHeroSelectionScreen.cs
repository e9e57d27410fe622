/*
 * Runs the local multiplayer hero selection step for the current custom game room. On show it
 * clears every ready state, subscribes to room updates and room destruction, and wires the Action
 * input to toggle the ready state of whichever joystick acted last, except for spectators. Each
 * room update rebuilds the per-slot hero picks, or opens the waiting screen once every slot is
 * ready. Backing out disconnects and destroys the room, then returns to the main console. Hiding
 * the screen drops the room subscriptions so a later room does not call into it.
 */
using System.Linq;
using MW2.Database;
using MW2.Gameplay.Modules.Input;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection.Components;
using MW2.UI.Menu;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Modules;
using MW2.UI.BattlePreparing.Waiting;
using MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerHeroSelection.Components;
using MultiplayerCustomTab = MW2.UI.Menu.MultiplayerCustomTab;

namespace MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerHeroSelection {

	 public class LocalMultiplayerHeroSelectionScreen : LocalMultiplayerHeroSelectionScreenBase {

		  /// <summary>
		  /// Shows one entry per map player slot; it is hidden until UpdateAll or SetInfo decides
		  /// it should be visible.
		  /// </summary>
		  private HeroesListComponent heroesChooserComponent;
		  private SlotsComponent slotsComponent;

		  public float timeValue = 30f;

		  /// <summary>
		  /// Set once every player is ready and the waiting screen has been requested, so later
		  /// room updates do not open it again or rebuild the picks.
		  /// </summary>
		  private bool loadingMatch = false;

		  public override void OnInit() {
		      base.OnInit();

		      this.GetLayoutComponent(out this.heroesChooserComponent);
		      this.GetLayoutComponent(out this.slotsComponent);

		      // Stops the hero list from showing on its own; visibility is decided by SetInfo and
		      // UpdateAll from the room state.
		      this.heroesChooserComponent.showOnStart = false;

		  }
		  public override void OnShowBegin() {

			   base.OnShowBegin();
			   // Cleared on every show so a screen reopened after an earlier match can start
			   // loading again.
			   loadingMatch = false;

			   var room = MW2.Managers.CustomGameManager.GetRoom();
			   // Ready flags from an earlier visit are cleared, so players must confirm again
			   // before the match starts.
			   room.ResetReadyStates();

			   this.RegisterEvents();

			   this.UpdateAll();

			   var consoleKeys = this.GetModule<ConsoleKeys>();
		      if (consoleKeys != null) {
		          consoleKeys.Clear(true);
		          // Spectators only watch, so they get no Action key and cannot toggle ready.
		          if (room.localClientType != MultiplayerCustomTab.ClientType.Spectator) {
		              consoleKeys.AddAction(null);
		          }
		          consoleKeys.AddBackButton(null);
		          // With controller input the hero list's confirm callback toggles ready; without
		          // it the callback is cleared so the list does not set ready.
		          consoleKeys.RegisterInput(() => {
		              this.heroesChooserComponent.SetCallback(this.ApplyReady);
		          });
		          consoleKeys.RegisterNoInput(() => {
		              this.heroesChooserComponent.SetCallback(null);
		          });
		          consoleKeys.ChangeInput();
		      }

		      var noConsoleKeys = this.GetModule<NoConsoleKeys>();
		      if (noConsoleKeys != null) {
		          if (room.localClientType != MultiplayerCustomTab.ClientType.Spectator) {
		              noConsoleKeys.SetActionCallback(this.ApplyReady);
		          }
		          noConsoleKeys.SetBackCallback(null);
		      }
		  }

		  public override void OnHideBegin() {

		      base.OnHideBegin();

		      this.UnregisterEvents();
		  }

		  /// <summary>
		  /// Leaves the screen at once through OnDestroyRoom, while DoClose destroys the room only
		  /// after the disconnect callback runs.
		  /// </summary>
		  public override void OnBackButtonAction() {

		      base.OnBackButtonAction();

		      this.DoClose();
		      this.OnDestroyRoom();
		  }

		  public IWindowNavigation GetNavigationDefault() {

		      return this.heroesChooserComponent.GetItem<IWindowNavigation>(0);
		  }
		  
		  public void RegisterEvents() {

		      // Unlike UnregisterEvents, this expects a room to exist, since it runs only from
		      // OnShowBegin after the room has been used.
		      var room = MW2.Managers.CustomGameManager.GetRoom();
		      room.RegisterUpdate(this.UpdateAll);
		      room.RegisterDestroy(this.OnDestroyRoom);
		      
		  }

		  public void UnregisterEvents() {

		      var room = MW2.Managers.CustomGameManager.GetRoom();
		      if (room != null) {
		          room.UnregisterUpdate(this.UpdateAll);
		          room.UnregisterDestroy(this.OnDestroyRoom);
			   }
		  }
		  
		  public void DoClose() {

		      MW2.Managers.Multiplayer.MultiplayerManager.Disconnect(() => {
					MW2.Managers.CustomGameManager.DestroyCurrentRoom();
		      });
		  }

		  private void OnDestroyRoom() {
			   this.FlowHideMainConsole();
		  }

		  public void UpdateAll() {
		
		      // Runs first, so its Show or Hide of the hero list is then overridden by either
		      // branch below.
		      this.SetInfo(MW2.Managers.SocialUtils.GetActive().GetLocalProfile(0));

				var room = MW2.Managers.CustomGameManager.GetRoom();
			   // Ready branch: hide the picker and hand the room's matching parameters and result
			   // to the waiting screen; loadingMatch keeps this from repeating.
			   if (room.IsAllReady() == true && this.loadingMatch == false) {

			       this.heroesChooserComponent.Hide();
			       this.loadingMatch = true;

					WindowSystem.Show<WaitingScreen>((x) =>
					{
		
						x.OnParametersPass(room.matchingParameters, room.matchingResult);
						
		
					});

			   } else {

				    var matchingItem = BaseManager<MapsManager>.instance.LoadMap(room.matchingParameters.mapId);
					var playersFromMap = matchingItem.GetPlayers();

					var room_slots = room.GetSlots();
					var items = new System.Collections.Generic.List<HeroesListComponent.UserSelection>();
					// Map player i is paired with room slot i, so the room must have at least as
					// many slots as the map has players. The background color combines the slot's
					// hero race with that map player's color.
					for (int i = 0; i < playersFromMap.Count; ++i) {

						var playerInfo = playersFromMap[i];
						var roomSlot = room_slots[i];
						var userInfo = roomSlot.userInfo;

						items.Add(new HeroesListComponent.UserSelection() {
							userId = userInfo.id,
							heroClientId = userInfo.hero.clientId,
							color = HeroesManager.GetItem(userInfo.hero.clientId).info.race.GetBackgroundColor(playerInfo.player.color)
						});
						
					}
				   
				    this.heroesChooserComponent.ShowHide(room.localClientType != MultiplayerCustomTab.ClientType.Spectator);
			       // An entry is selectable only if local profile 0 can play that hero.
			       this.heroesChooserComponent.SetInfo(items.ToArray(), this.ApplyHeroChange, x => SocialUtils.GetActive().GetLocalProfile(0).GetHeroItem(x).CanPlay());

			   }
		
		  }

		  /// <summary>
		  /// The profile argument is not read; the hero list is shown only when local player 0 has
		  /// a slot in the room.
		  /// </summary>
		  public void SetInfo(IProfile profile) {

				var room = MW2.Managers.CustomGameManager.GetRoom();
				var slot = room.GetMySlot(0);
			   if (slot != null) {

			       this.heroesChooserComponent.Show();

			   } else {

			       this.heroesChooserComponent.Hide();

			   }

		      this.slotsComponent.SetInfo(room);
		
		  }

		  public void ApplyHeroChange(HeroesListComponent.UserSelection selection) {

				// The hero is applied for the joystick that gave the last input, not for the
				// player found through the selection.
				var playerIndex = JoystickInputModule.lastPlayerInputIndex;
			   // Sends an update only if some local profile owns the selected user id and does not
			   // already have this hero, so picking the current hero sends nothing.
			   if (SocialUtils.GetActive().GetLocalProfiles().Any(x => x.serverUserId == selection.userId && x.heroClientId != selection.heroClientId) == true) {

				    var room = MW2.Managers.CustomGameManager.GetRoom();
			       room.UpdateHero(selection.heroClientId, playerIndex);

			   }
			   
		  }
		  
		  /// <summary>
		  /// Always readies local player 0, whichever controller acted.
		  /// </summary>
		  public void DoForceReady() {
			   this.heroesChooserComponent.Hide();
			   MW2.Managers.CustomGameManager.SetReady(true, 0);
		  }

		  public void ApplyReady() {
		      MW2.Managers.CustomGameManager.ToggleReadyState(JoystickInputModule.lastPlayerInputIndex);
		
		  }

	 }
	 
	 public class LocalMultiplayerHeroSelectionScreenBase : LocalMultiplayerContainer {
		  /// <summary>
		  /// Each wrapper passes a fixed set of hide, hideWait and async flags to the same flow
		  /// call and leaves both callbacks null.
		  /// </summary>
		  public virtual MainConsole.MainConsoleScreen FlowMainConsole() { return this.INTERNAL_FlowMainConsole(false, false, false); }
		  public virtual MainConsole.MainConsoleScreen FlowHideMainConsole() { return this.INTERNAL_FlowMainConsole(true, false, false); }
		  public virtual MainConsole.MainConsoleScreen FlowWaitHideMainConsole() { return this.INTERNAL_FlowMainConsole(true, true, false); }
		  public virtual MainConsole.MainConsoleScreen FlowAsyncMainConsole() { return this.INTERNAL_FlowMainConsole(false, false, true); }
		  public virtual MainConsole.MainConsoleScreen FlowAsyncHideMainConsole() { return this.INTERNAL_FlowMainConsole(true, false, true); }
		  public virtual MainConsole.MainConsoleScreen FlowAsyncWaitHideMainConsole() { return this.INTERNAL_FlowMainConsole(true, true, true); }
		  private MainConsole.MainConsoleScreen INTERNAL_FlowMainConsole(bool hide, bool hideWait, bool async, System.Action<MainConsole.MainConsoleScreen> onParametersPassCall = null, System.Action<MainConsole.MainConsoleScreen> onInstance = null) {
		      return WindowSystemFlow.DoFlow<MainConsole.MainConsoleScreen>((IFunctionIteration)this, 275, 252, hide, hideWait, onParametersPassCall, onInstance, async);
		  }
	 }

}
