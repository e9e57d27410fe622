/*
 * Renders one history entry as a list row: map preview and title, match id, duration, start time,
 * mode and rating, plus a nested list of players. Replay playback is offered only when the entry's
 * client version equals the running product version; otherwise an error text replaces the play
 * button. Tapping a player opens the profile popup with that player's user info.
 */
using MW2.Database;
using MW2.Database.Managers;
using MW2.Managers;
using MW2.Gameplay.Modules.Mods;
using MW2.ServerApi;
using System.Linq;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.UI.Mobile.Profile.Replays.Components
{
    public class ReplaysItemComponent : ListComponent
    {
        public ImageComponent preview;

        public TextComponent mapCaption;
        public TextComponent matchId;
        public TextComponent duration;
        public TextComponent datetime;
        
        public ImageComponent modeIcon;
        public TextComponent mode;
        public TextComponent rating;

        public TextComponent playError;

        public LinkerComponent playButtonLinker;
        private ButtonComponent playButton;

        public ReplaysItemComponent() {  }

        public void SetInfo(HistoryListTO.HistoryItem historyItem, System.Action callback)
        {
            // An exact string match, so any version difference disables playback for this entry.
            bool sameVersion = historyItem.clientVersion == ProductInfo.VERSION.ToString();

            this.playButtonLinker.Get<ButtonComponent>(ref this.playButton);

            var mapInfo = MapsManager.instance.LoadMap(historyItem.mapId);

            // An unknown map leaves the preview and caption as they were.
            if (mapInfo != null)
            {
                this.preview.SetImage(mapInfo.preferences.preview);

                this.mapCaption.SetText(mapInfo.title);
            }

            this.matchId.SetText($"#{historyItem.matchId}");

            // Duration is the difference of the two battle times; for example, start 100 and end
            // 460 give 360.
            this.duration.SetValue(historyItem.endBattleTime - historyItem.startBattleTime);

            this.datetime.SetValue(historyItem.startBattleTime);

            this.playError.ShowHide(sameVersion == false);
            this.playButtonLinker.ShowHide(sameVersion == true);

            if (this.playButton != null)
            {
                this.playButton.SetCallback(callback);
            }

            if (this.modeIcon != null)
            {
                this.modeIcon.SetImage(DatabaseManager.GetSource<UnityEngine.Sprite>((x) => x.GetModTypeIcon((ModType)historyItem.winMode)));
            }
            
            if (this.mode != null)
            {
                this.mode.SetText(DatabaseManager.GetSource((x) => $"{LocalizationSystem.Get(x.GetModTypeLocalization((ModType)historyItem.winMode))}, {LocalizationSystem.Get(x.GetModeLocalization((Database.Map.Mode)historyItem.mode))}"));
            }

            // The rating comes from the first player whose win flag is true. With no such player,
            // the rating text is left unchanged.
            var lostPlayer = historyItem.players.FirstOrDefault(x => x.win == true);

            if (this.rating != null && lostPlayer != null)
            {
                // A score of 12 shows as +12, while a score of 0 takes the first branch and shows
                // as -0.
                this.rating.SetText(lostPlayer.score <= 0 ? $"-{lostPlayer.score}" : $"+{lostPlayer.score}");
            }

            // Creates one player item per entry in players, in array order.
            this.SetItems<ReplaysItemPlayerComponent>(historyItem.players.Length, (item, index) =>
            {
                item.SetInfo(historyItem.mapId, historyItem.players[index], (serverInfo) =>
                {
                    WindowSystem.Show<MW2.UI.Mobile.Profile.ProfilePopup.ProfilePopupScreen>((x) =>
                    {
                        x.OnParametersPass(serverInfo);
                    });
                });
            });
        }
    }
}
