/*
 * Drives the two-player co-op popup through three states: play buttons, loader and hero panel. A
 * host creates a room, invites a friend, and readies once slot 1 stops inviting and is filled. A
 * client readies on its first room update. When everyone is ready, it fills the co-op matching
 * parameters and hands off to the hero panel, whose match-ready callback sets goToMatching and
 * fires onMatchStarted. Hiding without goToMatching disconnects and destroys the room.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI.Windows;
using MW2.Gameplay.Modules.Mods;
using MW2.Managers;
using UnityEngine.UI.Windows.Components;
using MW2.UI.Menu;
using System;
using MW2.Managers.Multiplayer;
using MW2.Managers.SocialPlatforms;
using UnityEngine.UI.Windows.Modules;
using Parameters = MW2.Managers.Multiplayer.MultiplayerManager.Matching.Parameters;
using MultiplayerCustomTab = MW2.UI.Menu.MultiplayerCustomTab;

namespace MW2.UI.Mobile.Multiplayer.Match2x2Popup.Components {
	public class Match2x2Component : WindowComponent {
		// header
		public LinkerComponent playWithFriend;
		/// <summary>
		/// Resolved from the linker in OnInit before its callback is set.
		/// </summary>
		private ButtonComponent playWithFriendButton;
		public LinkerComponent playWithRandom;
		private ButtonComponent playWithRandomButton;
		
		// body
		public WindowComponent content;
		public TextComponent loader;
		public Match2x2HeroesComponent heroes;

		// states
		private Parameters parameters;
		private Action onMatchStarted;
		private MultiplayerCustomTab.ClientType clientType;

		/// <summary>
		/// Set once an invite went out (host) or the client began waiting. It stops ShowHeroes from
		/// subscribing twice and tells the friends-screen hide handler whether to drop the room.
		/// </summary>
		private bool inviteSent;
		/// <summary>
		/// Lets a client mark itself ready only on the first room update after ShowHeroes.
		/// </summary>
		private bool firstRoomUpdate;
		/// <summary>
		/// Set when the match starts so that OnHideBegin keeps the room alive.
		/// </summary>
		private bool goToMatching;

		#region Methods
		public IWindowNavigation GetDefaultNavigation() {
			return playWithFriendButton;
		}

		public override void OnInit() {
			base.OnInit();

			playWithFriend.Get( ref playWithFriendButton );
			playWithRandom.Get( ref playWithRandomButton );
			playWithFriendButton.SetCallback( DoPlayWithFriendClick );
			playWithRandomButton.SetCallback( DoPlayWithRandomClick );

			heroes.showOnStart = false;

			content.showOnStart = false;
			loader.showOnStart = false;
		}
		
		public override void OnShowBegin() {
			base.OnShowBegin();

			inviteSent = false;
			goToMatching = false;

			firstRoomUpdate = false;

			// parameters stays null until SetInfo runs, and SetInfo calls UpdateAll itself.
			if ( parameters != null ) {
				UpdateAll();
			}
		}

		public override void OnHideBegin() {
			base.OnHideBegin();

			var room = CustomGameManager.GetRoom();
			if ( room != null ) {
				room.UnregisterUpdate( OnRoomUpdated );
				room.UnregisterDestroy( OnRoomDestroyed );
			}

			// Leaving the popup without a started match tears the room down.
			if ( !goToMatching ) {
				DestroyRoom();
			}
		}

		public void SetInfo( MultiplayerCustomTab.ClientType clientType, Parameters parameters, Action onMatchStarted ) {
			this.clientType = clientType;
			this.parameters = parameters;
			this.onMatchStarted = onMatchStarted;

			UpdateAll();
		}

		public void UpdateAll() {
			ShowContentState();

			SetHeroId( SocialUtils.GetActive().GetLocalProfile( 0 ).heroClientId );
			parameters.mapId = 0;

			// Clients go straight to waiting on the room; hosts stay on the play buttons until one
			// is pressed.
			if ( clientType == MultiplayerCustomTab.ClientType.Client ) {
				ShowHeroes();
			}
		}

		public void ShowHeroes() {
			if ( inviteSent ) {
				return;
			}

			ShowLoaderState();

			var keys = GetWindow().GetModule<ConsoleKeys>();
			if ( keys != null ) {
				keys.HideSelector();
			}

			var room = CustomGameManager.GetRoom();
			room.RegisterUpdate( OnRoomUpdated );

			firstRoomUpdate = false;
			inviteSent = true;
		}

		private void ShowHeroesList() {
			var room = CustomGameManager.GetRoom();

			// Ties matching to this room and fixes co-op mode, any win mode and the maps allowed
			// for matching.
			parameters.group = room.id;
			parameters.maps = MapsManager.GetMapsForMatching();
			parameters.SetWinMode( ModType.Any );
			parameters.SetMode( Database.Map.Mode.COOP );
		
			parameters.real = true;
			parameters.emulator = false;

			// Passed as the ally's slot: a client's ally is slot 0, which the host fills when
			// creating the room, and a host's ally is slot 1.
			int slotIndex = clientType == MultiplayerCustomTab.ClientType.Client ? 0 : 1;

			heroes.SetInfo( SocialUtils.GetActive().GetLocalProfile(), slotIndex, SetHeroId, OnMatchReady );
			ShowHeroesState();
		}

		/// <summary>
		/// Unsubscribes before signalling; goToMatching then stops OnHideBegin from destroying the
		/// room.
		/// </summary>
		private void OnMatchReady() {
			var room = CustomGameManager.GetRoom();
			if ( room != null ) {
				room.UnregisterUpdate( OnRoomUpdated );
				room.UnregisterDestroy( OnRoomDestroyed );
			}

			goToMatching = true;

			if ( onMatchStarted != null ) {
				onMatchStarted();
			}
		}

		/// <summary>
		/// Writes the hero to the editable profile first, so FillHeroFromProfile reads the new
		/// choice.
		/// </summary>
		private void SetHeroId( int clientId ) {
			SocialUtils.GetActive().GetLocalProfileForEdit().SetHeroClientId( clientId );
			parameters.heroClientId = clientId;
			parameters.FillHeroFromProfile( SocialUtils.GetActive().GetLocalProfile() );
		}

		private void DoPlayWithFriendClick() {
			ShowLoaderState();
			// The loader text stays blank until an invited friend's name is known.
			loader.SetText( string.Empty );

			CustomGameManager.CreateRoom( parameters, () => {
				// The popup may have closed while the room was being created; in that case the new
				// room is torn down at once.
				if ( !IsVisible() ) {
					ShowContentState();
					DestroyRoom();
					return;
				}

				var room = CustomGameManager.GetRoom();
				room.RegisterUpdate( OnRoomUpdated );
				room.RegisterDestroy( OnRoomDestroyed );

				// Reset before the friends screen opens, so closing it without a pick counts as
				// cancelled.
				inviteSent = false;

				// Declared before assignment so the pick callback can hide the screen it belongs
				// to.
				WindowBase friendsScreen = null;
				friendsScreen = FriendsManager.ShowFriendsScreen( ( profile, customUserId ) => {
					CustomGameManager.SendInvite( profile, 1, customUserId );
					loader.SetText( profile.userName );
					inviteSent = true;
					friendsScreen.Hide();
				}, CustomGameManager.GetRoom().GetInvitedUserIds() );

				// The listener removes itself, so it acts on the first hide of the friends screen
				// only. If no invite was sent, the room is dropped and the buttons return.
				UnityAction onFriendsHideBegin = null;
				onFriendsHideBegin = () => {
					if ( !inviteSent ) {
						ShowContentState();
						DestroyRoom();
					}
					friendsScreen.events.onEveryInstance.onHideBegin.RemoveListener( onFriendsHideBegin );
				};
				friendsScreen.events.onEveryInstance.onHideBegin.AddListener( onFriendsHideBegin );

				room.SetMeAsHost();
				var myProfile = SocialUtils.GetActive().GetLocalProfile();
				// The host takes slot 0 with the local profile's current hero, its level and its
				// skin indices.
				room.GetSlot( 0 ).Fill( new MultiplayerManager.Matching.Result.PlayerConnectionInfo.UserInfo( myProfile, myProfile.heroClientId, myProfile.GetHeroItem().level, myProfile.GetSkinIndex( myProfile.heroClientId ), myProfile.GetSkinBuildingIndex( myProfile.heroClientId ) ) );

			}, null );
		}

		private void OnRoomDestroyed() {
			ShowContentState();
		}

		private void OnRoomUpdated() {
			var room = CustomGameManager.GetRoom();
			// Stops listening here once all are ready; the hero panel registers its own update
			// handler.
			if ( room.IsAllReady() ) {
				Debug.Log( "Match2x2: Room Ready" );
				room.UnregisterUpdate( OnRoomUpdated );

				ShowHeroesList();
			} else {

				var mySlot = room.GetSlot( 1 );
				// The host waits until slot 1 is no longer inviting. A filled slot means the
				// friend joined, so the host readies; an empty one ends the attempt and drops the
				// room.
				if ( clientType == MultiplayerCustomTab.ClientType.Host &&
					inviteSent
					&& !mySlot.IsInviting()
				) {
					if ( !mySlot.IsEmpty() ) {
						room.SetReady( true );
					} else {
						ShowContentState();
						DestroyRoom();
					}
				}

				// A client readies itself exactly once, on the first update it sees.
				if ( !firstRoomUpdate && clientType == MultiplayerCustomTab.ClientType.Client ) {
					room.SetReady( true );
					firstRoomUpdate = true;
				}
			}
		}


		private void DestroyRoom() {
			loader.Hide();
			// Disconnects only while in a room, and destroys the room once the disconnect
			// completes.
			if ( CustomGameManager.IsInRoom() ) {
				MultiplayerManager.Disconnect( () => {
					CustomGameManager.DestroyCurrentRoom();
				}, true );
			}
		}
		#endregion

		#region States
		/// <summary>
		/// Each state shows exactly one of content, loader or heroes, and moves the console
		/// selector to match, hiding it while loading.
		/// </summary>
		public void ShowContentState() {
			content.Show();
			loader.Hide();
			heroes.Hide();

			var keys = GetWindow().GetModule<ConsoleKeys>();
			if ( keys != null ) {
				keys.AddSelector( GetDefaultNavigation(), ConsoleKeys.Axis.Vertical );
			}
		}

		public void ShowLoaderState() {
			content.Hide();
			loader.Show();
			heroes.Hide();

			var keys = GetWindow().GetModule<ConsoleKeys>();
			if ( keys != null ) {
				keys.HideSelector();
			}
		}

		public void ShowHeroesState() {
			content.Hide();
			loader.Hide();
			heroes.Show();

			var keys = GetWindow().GetModule<ConsoleKeys>();
			if ( keys != null ) {
				keys.AddSelector( heroes.GetDefaultNavigation(), ConsoleKeys.Axis.Vertical );
			}
		}
		#endregion

		#region Header Buttons

		/// <summary>
		/// Random play skips rooms entirely and just forwards to the match-start callback.
		/// </summary>
		private void DoPlayWithRandomClick() {
			if ( onMatchStarted != null ) {
				onMatchStarted();
			}
		}

		#endregion
	}
}
