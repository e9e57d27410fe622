/*
 * Fills a mode button with the map title and with the game mode's icon and localized name, both
 * looked up from the database manager by the map's game mode.
 */
using UnityEngine.UI.Windows.Components;
using MW2.Database;
using MW2.Gameplay.Modules.Mods;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.UI.Mobile.Campaign.CampaignMapInfo.Components
{
	using Managers = MW2.Database.Managers;

	public class ModeComponent : ButtonComponent
	{
		public ImageComponent modeIcon;
		public TextComponent modeText;

		public void SetInfo(MapBaseInfo map)
		{
			var mod = map.preferences.gameMode;
			var icon = Managers.DatabaseManager.GetSource<UnityEngine.Sprite>(db => db.GetModTypeIcon(mod));
			var localization = Managers.DatabaseManager.GetSource<LocalizationKey>(db => db.GetModTypeLocalization(mod));

			this.SetText(map.title);
			this.modeIcon.SetImage(icon);
			this.modeText.SetText(localization);
		}
	}
}
