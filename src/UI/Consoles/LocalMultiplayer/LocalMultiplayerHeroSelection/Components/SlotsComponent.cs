/*
 * Creates one slot item for each of room.matchingResult.players, giving each its index with
 * upgrades off; each item then uses that index into the room's player lists.
 */
namespace MW2.UI.Consoles.LocalMultiplayer.LocalMultiplayerHeroSelection.Components
{
	using UnityEngine.UI.Windows.Components;
	using MW2.Managers;
	using MW2.Database;
	using MW2.Menu;
	
	public class SlotsComponent : ListComponent
	{
		public void SetInfo(MW2.Managers.CustomGameManager.Room room)
		{
			var count = room.matchingResult.players;
			this.SetItems<SlotsItemComponent>(count, (item, index) => {

				item.SetInfo(room, index, upgradeAvailable: false);
			});
		}
	}
}
