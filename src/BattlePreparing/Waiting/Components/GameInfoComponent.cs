/*
 * Fills a waiting-screen info block from matching parameters by combining the localized map name,
 * mode and win mode into one formatted text. It also sets a loading caption. The LocalizationKey
 * overload resolves the key to text, then runs the same steps as the string overload.
 */
using MW2.Database.Managers;
using MW2.Extensions;
using MW2.Gameplay.Modules.Mods;
using MW2.Managers;
using static MW2.Managers.Multiplayer.MultiplayerManager.Matching;
using System.Linq;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.BattlePreparing.Waiting.Components
{
    public class GameInfoComponent : WindowComponent
    {
        public LocalizationKey keyGameInfo;
        public TextComponent gameInfo;

        public TextComponent loadingCaption;

        public void SetInfo(Parameters parameters, string keyLoading)
        {
            var mode = parameters.GetMode();
            var winMode = parameters.GetWinMode();
            var mapId = parameters.mapId;
            // A mapId of 0 means no map was fixed, so a map is picked at random from the maps
            // available for matching, just for display.
            if (mapId == 0) mapId = MapsManager.GetMapsForMatching().Shuffle().First().id;

            var map = LocalizationSystem.Get(MapsManager.GetMapName(mapId));
            var modeLocalization = LocalizationSystem.Get(DatabaseManager.GetSource(x => x.GetModeLocalization(mode)));
            var modLocalization = LocalizationSystem.Get(DatabaseManager.GetSource(x => x.GetModTypeLocalizationWithRandom(winMode)));
            // The template under keyGameInfo gets three arguments in this order: map, mode, then
            // mod.
            gameInfo.SetText(keyGameInfo, map, modeLocalization, modLocalization);

            loadingCaption.SetText(keyLoading);
            // The caption is hidden when the text is null or empty.
            loadingCaption.ShowHide(!string.IsNullOrEmpty(keyLoading));
        }

        public void SetInfo(Parameters parameters, LocalizationKey keyLoading)
        {
            // The key's localized text, not the key, reaches the string overload.
            this.SetInfo(parameters, LocalizationSystem.Get(keyLoading));
        }

    }
}
