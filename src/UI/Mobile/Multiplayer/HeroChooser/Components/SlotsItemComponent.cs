/*
 * Shows one player slot: the hero of the connected player at that index, the slot's user name and
 * ready backdrop, and the flag of the map's player at the same index.
 */
using MW2.Managers;
using UnityEngine.UI.Windows.Components;
using MW2.ServerApi;
using MW2.UI.Mobile.MainMenu.Components.MpRating;
using UnityEngine;
using UnityEngine.UI.Windows;

namespace MW2.UI.Mobile.Multiplayer.HeroChooser.Components {
	public class SlotsItemComponent : HeroInfoComponent {
		public ImageComponent flag;
		public TextComponent username;
		public ImageComponent backReady;

		public void SetInfo( CustomGameManager.Room room, int slotIndex, bool upgradeAvailable ) {
			var heroTO = room.matchingResult.connectedPlayers[slotIndex].user.hero;
			SetInfo( HeroesManager.GetInfo( heroTO.clientId, heroTO.level ), heroTO.level, upgradeAvailable );

			var slot = room.GetSlot( slotIndex );
			username.SetText( slot.userInfo.name );
			// Loads the room's map by id and indexes its players by slot, so the slot index must
			// be valid for both lists.
			var player = MapsManager.instance.LoadMap( room.matchingParameters.mapId ).GetPlayers()[slotIndex];
			flag.SetImage( player.player.flag );
			backReady.ShowHide( slot.isReady );
		}
	}
}
