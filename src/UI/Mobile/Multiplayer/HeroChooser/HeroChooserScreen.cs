/*
 * Hero-selection screen for a custom game room. On show it resets ready states, subscribes to the
 * room's update and destroy callbacks, and wires the ready and hero-change callbacks before
 * redrawing; hiding unsubscribes again. Each room update refreshes the hero list and slots. Once
 * everyone is ready, the waiting screen opens a single time per showing. Closing disconnects from
 * multiplayer and destroys the room from the disconnect callback.
 */
using MW2.Managers;
using MW2.Managers.Multiplayer;
using MW2.ServerApi;
using MW2.UI.BattlePreparing.Waiting;
using MW2.UI.Mobile.Multiplayer.HeroChooser.Components;
using MW2.UI.Mobile.Multiplayer.Match2x2Popup.Components;
using MW2.UI.Menu;
using MW2.Managers.SocialPlatforms;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Modules;
using MultiplayerCustomTab = MW2.UI.Menu.MultiplayerCustomTab;

namespace MW2.UI.Mobile.Multiplayer.HeroChooser {
	public class HeroChooserScreen : HeroChooserScreenBase {
		// Components
		private ButtonComponent backButton;
		private HeroesChooserComponent heroesChooserComponent;
		private SlotsComponent slotsComponent;
		private ReadyComponent readyComponent;

		// states
		private bool loadingMatch = false;

		#region Methods
		public override void OnInit() {
			base.OnInit();

			this.GetLayoutComponent( out heroesChooserComponent );
			this.GetLayoutComponent( out slotsComponent );
			this.GetLayoutComponent( out readyComponent );
			this.GetLayoutComponent( out backButton );

			backButton.SetCallback( DoClose );

			// The chooser appears only when OnShowBegin or SetInfo shows it, not automatically on
			// start.
			heroesChooserComponent.showOnStart = false;
		}

		public override void OnShowBegin() {
			base.OnShowBegin();

			loadingMatch = false;
			heroesChooserComponent.Show();

			var room = CustomGameManager.GetRoom();
			// Clears ready flags before UpdateAll checks IsAllReady, so earlier readiness cannot
			// start a match immediately.
			room.ResetReadyStates();

			RegisterEvents();

			UpdateAll();

			// Spectators never pick a hero, so only players get the first available hero
			// preselected.
			if ( room.localClientType != MultiplayerCustomTab.ClientType.Spectator ) {
				heroesChooserComponent.ClickOnFirstAvailable( SocialUtils.GetActive().GetLocalProfile( 0 ) );
			}
		}

		public override void OnHideBegin() {
			base.OnHideBegin();
			
			UnregisterEvents();
		}

		public void RegisterEvents() {
			var room = CustomGameManager.GetRoom();
			room.RegisterUpdate( UpdateAll );
			room.RegisterDestroy( OnDestroyRoom );

			readyComponent.SetCallbacks( ApplyReady, DoForceReady );
			heroesChooserComponent.SetCallbacks( null, ApplyHeroChange );
		}

		public void UnregisterEvents() {
			var room = CustomGameManager.GetRoom();
			// The room may already be gone, for example after OnDestroyRoom hid the screen, so
			// unsubscribing happens only while it exists.
			if ( room != null ) {
				room.UnregisterUpdate( UpdateAll );
				room.UnregisterDestroy( OnDestroyRoom );
			}

			readyComponent.SetCallbacks( null, null );
			heroesChooserComponent.SetCallbacks( null, null );
		}

		// Buttons
		public void DoClose() {
			MultiplayerManager.Disconnect( () => {
				CustomGameManager.DestroyCurrentRoom();
			}, true );
		}

		// room callback
		private void OnDestroyRoom() {
			Hide();
		}

		public void UpdateAll() {
			SetInfo( SocialUtils.GetActive().GetLocalProfile( 0 ) );

			var room = CustomGameManager.GetRoom();
			// loadingMatch makes this run once per showing, even if later updates still report
			// everyone ready.
			if ( room.IsAllReady() && !loadingMatch ) {
				readyComponent.SetInfo();
				heroesChooserComponent.Hide();
				loadingMatch = true;

				WindowSystem.Show<WaitingScreen>( x => x.OnParametersPass( room.matchingParameters, room.matchingResult ) );
				room.ResetReadyStates();
			}
		}

		public void SetInfo( IProfile profile ) {
			var room = CustomGameManager.GetRoom();
			// A null slot means the local user holds no slot, so the hero list is hidden instead
			// of updated.
			var slot = room.GetMySlot(0);

			// heroes list
			if ( slot != null ) {
				heroesChooserComponent.UpdateHeroView( profile, slot.userInfo.hero.clientId );
				heroesChooserComponent.Show();
			} else {
				heroesChooserComponent.Hide();
			}

			// slots
			slotsComponent.SetInfo( room );
		}

		public void ApplyHeroChange( HeroesManager.HeroItem heroItem ) {
			CustomGameManager.Room room = CustomGameManager.GetRoom();
			room.UpdateHero( heroItem.info.clientId );
		}

		/// <summary>
		/// Hides the chooser so the hero can no longer change, then sets ready to true rather than
		/// toggling it.
		/// </summary>
		public void DoForceReady() {
			heroesChooserComponent.Hide();
			CustomGameManager.SetReady( true );
		}

		public void ApplyReady() {
			CustomGameManager.ToggleReadyState();
		}
		#endregion
	}
}
