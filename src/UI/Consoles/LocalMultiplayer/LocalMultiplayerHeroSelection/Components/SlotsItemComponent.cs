/*
 * Fills one hero-selection slot from a room. Hero info comes from the connected player's hero
 * through the base SetInfo. Name and avatar come from the room slot, and the flag and team come
 * from the map's player entry. slotIndex indexes three lists: connectedPlayers, the room slots and
 * the map players, so all three must share order and cover the index. The team label is shown only
 * in COOP mode, though its text is set every time. The ready background follows the slot's
 * isReady.
 */
namespace MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerHeroSelection.Components
{
	using MW2.UI.Mobile.MainMenu.Components.MpRating;
	using UnityEngine.UI.Windows;
	using UnityEngine.UI.Windows.Components;
	using MW2.UI.Input;
	using UnityEngine;
	using MW2.Managers;
	using MW2.UI.Menu.Components;
	
	public class SlotsItemComponent : MW2.UI.Mobile.MainMenu.Components.MpRating.HeroInfoComponent
	{
		public LinkerComponent avatarLinker;
		private ProfileAvatarComponent avatar;
		public ImageComponent flag;
		public TextComponent username;
		public TextComponent heroname;
		public ImageComponent backReady;
		public TextComponent team;
		public UnityEngine.UI.Windows.Plugins.Localization.LocalizationKey keyTeam;

		public void SetInfo(MW2.Managers.CustomGameManager.Room room, int slotIndex, bool upgradeAvailable)
		{
			var heroClientTO = room.matchingResult.connectedPlayers[slotIndex].user.hero;
			var heroInfo = HeroesManager.GetInfo(heroClientTO.clientId, heroClientTO.level);
			this.SetInfo(heroInfo, heroClientTO.level, upgradeAvailable);

			var slotInfo = room.GetSlot(slotIndex);
			this.username.SetText(slotInfo.userInfo.name);
			this.heroname.SetText(heroInfo.title);
			// The avatar is taken through the linker on each call before it is used.
			this.avatarLinker.Get(ref this.avatar);
			this.avatar.SetInfo(slotInfo.userInfo.avatarIndex, slotInfo.userInfo.avatarBorderIndex);

			var map = BaseManager<MapsManager>.instance.LoadMap(room.matchingParameters.mapId);
			var players = map.GetPlayers();
			var p = players[slotIndex];

			this.flag.SetImage(p.player.flag);

			this.team.ShowHide(room.matchingParameters.GetMode() == MW2.Database.Map.Mode.COOP);
			this.team.SetText(this.keyTeam, (int) p.team);
			
			this.backReady.ShowHide(slotInfo.isReady);
		}
	}
}
