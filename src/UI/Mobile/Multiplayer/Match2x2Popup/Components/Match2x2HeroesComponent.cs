/*
 * Hero panel shown once both players are in the room. Picking a hero updates the shown hero and
 * charges, reports the id upward and pushes it to the room, while the ready button toggles
 * readiness. Each room update mirrors the ally's name, hero and ready flag. When everyone is
 * ready, it unsubscribes, clears the disconnect handler and calls onMatchReady once.
 */
using System;
using MW2.Database.Map;
using MW2.Gameplay.Modules.Mods;
using MW2.Managers;
using MW2.Managers.Multiplayer;
using MW2.ServerApi;
using MW2.UI.Mobile.Craft.Craft.Components;
using MW2.UI.Mobile.MainMenu.Components.MpRating;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Modules;
using MW2.Managers.SocialPlatforms;
using MW2.UI.BattlePreparing.Waiting;
using MW2.UI.Mobile.Multiplayer.HeroChooser.Components;

namespace MW2.UI.Mobile.Multiplayer.Match2x2Popup.Components {
	public class Match2x2HeroesComponent : WindowComponent {
		public HeroesChooserComponent heroesListMy;
		public HeroInfoComponent heroMy;
		private ButtonComponent readyButton;
		public LinkerComponent readyButtonLinker;
		public WindowComponent readyState;

		public HeroInfoComponent heroAlly;
		public TextComponent allyUsername;
		public WindowComponent allyReadyState;

		public CraftComponent charges;

		// states
		private Action<int> onSetHeroId;
		/// <summary>
		/// Which room slot holds the ally; the caller picks it from the client type.
		/// </summary>
		private int allySlotIndex;
		private Action onMatchReady;
		private IProfile profile;

		#region Methods
		public IWindowNavigation GetDefaultNavigation() {
			return readyButton;
		}

		public override void OnInit() {
			base.OnInit();

			readyState.showOnStart = false;
			allyReadyState.showOnStart = false;
		}
		
		public void SetInfo( IProfile profile, int allySlotIndex, Action<int> onSetHeroId, Action onMatchReady ) {
			this.profile = profile;
			this.onSetHeroId = onSetHeroId;
			this.allySlotIndex = allySlotIndex;
			this.onMatchReady = onMatchReady;

			heroesListMy.SetInfo( profile, profile.heroClientId );
			heroesListMy.SetCallbacks( null, OnHeroSelect );
			heroesListMy.Show();
			// Auto navigation lets console input move between the hero buttons.
			heroesListMy.ForEach( ( ButtonComponent item, int index ) => {
				item.navigationType = NavigationType.Auto;
			} );

			readyButtonLinker.Get( ref readyButton );
			readyButton.SetCallback( DoReady );

			UpdateMyHero( profile.GetHeroInfo().clientId );

			CustomGameManager.Room room = CustomGameManager.GetRoom();
			room.RegisterUpdate( OnRoomUpdated );
			// Clears the readiness used to fill the room, so both players must confirm again here.
			// The direct call then draws the current state without waiting for an update.
			room.ResetReadyStates();

			OnRoomUpdated();
		}

		private void OnHeroSelect( HeroesManager.HeroItem heroItem ) {
			// экипировка своего выбора
			UpdateMyHero( heroItem.info.clientId );
			if ( onSetHeroId != null ) {
				onSetHeroId( heroItem.info.clientId );
			}

			// рассылка матчинга на сервер
			var room = CustomGameManager.GetRoom();
			room.UpdateHero( heroItem.info.clientId );
			room.SetDirty(); 
		}

		private void UpdateMyHero( int heroId ) {
			var profileHero = profile.GetHeroItem( heroId );
			heroMy.SetInfo( profileHero, false );
			// Charges are optional in the layout and are skipped when not assigned.
			if ( charges != null ) {
				charges.SetInfo( profile, profileHero );
			}
		}

		private void OnRoomUpdated() {
			var room = CustomGameManager.GetRoom();

			CustomGameManager.Room.Slot mySlot = room.GetMySlot();
			CustomGameManager.Room.Slot allySlot = room.GetSlot( allySlotIndex );
			// Nothing is drawn until the ally slot is filled, not even the local ready flag.
			if ( allySlot.IsEmpty() ) {
				return;
			}

			allyUsername.SetText( allySlot.userInfo.name );

			heroAlly.SetInfo( HeroesManager.GetInfo( allySlot.userInfo.hero.clientId, allySlot.userInfo.hero.level ), allySlot.userInfo.hero.level, false );

			readyState.ShowHide( mySlot.isReady );
			allyReadyState.ShowHide( allySlot.isReady );

			if ( room.IsAllReady() ) {
				Debug.Log("Match2x2: Match Ready");

				room.UnregisterUpdate( OnRoomUpdated );
				
				// Removes the popup's disconnect handler, so its kicked error no longer fires once
				// the match starts.
				MultiplayerManager.SetOnDisconnectFromServer( null );

				if ( onMatchReady != null ) {
					onMatchReady();
				}
				// Nulled so that later updates cannot fire the callback a second time.
				onMatchReady = null;
			}
		}

		private void DoReady() {
			var room = CustomGameManager.GetRoom();
			room.ToggleReadyState();
		}
		#endregion
	}
}
