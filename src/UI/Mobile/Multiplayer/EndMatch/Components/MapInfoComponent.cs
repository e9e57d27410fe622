/*
 * Fills match details from a history item: the match id, the title of the map loaded by id, a
 * localized mode name and the duration.
 */
using MW2.Database;
using MW2.Database.Managers;
using MW2.Gameplay.Modules.Mods;
using MW2.Managers;
using static MW2.ServerApi.HistoryListTO;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.UI.Mobile.Multiplayer.EndMatch.Components {
	public class MapInfoComponent : WindowComponent {
	    public TextComponent match;
		public TextComponent map;
		public TextComponent mode;
		public TextComponent duration;

		public void SetInfo(HistoryItem historyItem) {
            match.SetValue(historyItem.matchId);
            MapBaseInfo mapInfo = MapsManager.instance.LoadMap(historyItem.mapId, null, null, AIComplexity.Any);

			map.SetText(mapInfo.title);
			// winMode is cast to ModType, and the database map supplies the localization key for
			// that mode.
			mode.SetText(DatabaseManager.GetSource<LocalizationKey>((DatabaseMap x) => x.GetModTypeLocalization((ModType)historyItem.winMode)));

			duration.SetValue(historyItem.GetTime());
		}
	}
}
