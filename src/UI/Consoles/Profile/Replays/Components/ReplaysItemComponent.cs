/*
 * Displays one battle-history entry: map preview and title, match id, duration, start time, mode,
 * the local player's rating change, and a nested list of players. SetInfo stores the entry and
 * fills each field. ShowHideButtons then reads the stored entry and shows the play button only
 * when the recorded client version equals the running one and no player has a negative user id.
 * Hover and console navigation both drive the canvas alpha between normalAlpha and hoveredAlpha.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Animations;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Modules;
using UnityEngine.UI.Windows.Plugins.Localization;
using MW2.Database;
using MW2.Database.Managers;
using MW2.Gameplay.Modules.Mods;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.ServerApi;
using MW2.UI.BattlePreparing.Waiting;
using MW2.UI.Consoles.Profile.Profile;
using MW2.UI.Mobile.Profile.Replays.Components;
using MapMode = MW2.Database.Map.Mode;

namespace MW2.UI.Consoles.Profile.Replays.Components {
    public class ReplaysItemComponent : WindowComponentNavigation {

        public CanvasGroup canvasGroup;
        public ListComponent list;
        public ImageComponent preview;
        public TextComponent mapCaption;
        public TextComponent matchId;
        public TextComponent duration;
        public TextComponent datetime;
        public ImageComponent modeIcon;
        public TextComponent mode;
        public WindowComponent ratingContainer;
        public TextComponent rating;
        public TextComponent playError;
        public TextComponent playErrorBot;
        public ButtonComponent button;
        public TransitionInputParameters[] transitions;
        
        /// <summary>
        /// Set by SetInfo and read by ShowHideButtons, so ShowHideButtons must not be called before
        /// SetInfo.
        /// </summary>
        private HistoryListTO.HistoryItem historyItem;
        public float hoveredAlpha = 1f;
        public float normalAlpha = 0.5f;
        /// <summary>
        /// Per-index entry delay for the transitions. With the default 0.1, the item at index 3
        /// gets an inDelay of 0.3, which staggers the list.
        /// </summary>
        public float delayStep = 0.1f;

        public override void OnNavigationEnterChild() {
            
            base.OnNavigationEnterChild();
            this.OnHover(true);
            
        }

        public override void OnNavigationLeaveChild() {
            
            base.OnNavigationLeaveChild();
            this.OnHover(false);
            
        }

        void OnHover(bool state) {

            if (state == true) {
                
                if (this.canvasGroup != null) this.canvasGroup.alpha = this.hoveredAlpha;
                
            } else {
                
                if (this.canvasGroup != null) this.canvasGroup.alpha = this.normalAlpha;
                
            }
            
        }

        public IWindowNavigation GetNavigationDefault() {

            // When the play button is hidden, navigation falls back to the first player row.
            if (this.button.IsVisible() == true) return this.button;
            return this.list.GetItem<IWindowNavigation>(0);

        }

        public void ShowHideButtons() {
            
            const bool input = true;
            var versionIsEquals = this.historyItem.clientVersion == ProductInfo.VERSION.ToString();
            // The entry counts as offline when any player has a negative user id.
            var historyIsOffline = this.historyItem.players.Any(x => x.userInfo.userId < 0);
            
            // At most one element shows. A version mismatch on a non-offline entry shows
            // playError, a matching version on an offline entry shows playErrorBot, and a match on
            // a non-offline entry shows the button. A mismatched offline entry shows none of them.
            this.playError.ShowHide(versionIsEquals == false && historyIsOffline == false);
            if (this.playErrorBot != null) this.playErrorBot.ShowHide(versionIsEquals == true && historyIsOffline == input);
            this.button.ShowHide(versionIsEquals == true && historyIsOffline == false);

        }

        public void SetInfo(int index, HistoryListTO.HistoryItem historyItem, Action callback, bool showRating) {

            this.SetCallbackHover(this.OnHover);
            
            this.historyItem = historyItem;
            
            if (this.canvasGroup != null) this.canvasGroup.alpha = this.normalAlpha;

            // Each transition's entry delay scales with the item index.
            for (int i = 0; i < this.transitions.Length; ++i) {
                
                this.transitions[i].GetParameters().inDelay = index * this.delayStep;
                
            }

            // mapInfo may be null, and then the preview and caption are left unchanged.
            var mapInfo = BaseManager<MapsManager>.instance.LoadMap(historyItem.mapId, null, null, AIComplexity.Any, MW2.Gameplay.Battle.Mode.Default);
            // Computed once here and captured by the button callback, so the callback fires only
            // for a matching version.
            var versionIsEquals = this.historyItem.clientVersion == ProductInfo.VERSION.ToString();

            if (mapInfo != null) {
                this.preview.SetImage(mapInfo.preferences.preview);
                this.mapCaption.SetText(mapInfo.title);
            }
            this.matchId.SetText(string.Format("#{0}", historyItem.matchId));
            this.duration.SetValue(historyItem.endBattleTime - historyItem.startBattleTime);
            this.datetime.SetValue(historyItem.startBattleTime);
            
            this.button.NavigationSetCustomContainer(this.rootComponent as IWindowNavigation);
            this.button.SetCallback(() => {

                if (versionIsEquals == true) callback();
                
            });

            if (this.modeIcon != null) this.modeIcon.SetImage(
                DatabaseManager.GetSource<Sprite>(x => x.GetModTypeIcon(
                    (MW2.Gameplay.Modules.Mods.ModType)historyItem.winMode)
                )
            );
            
            if (this.mode != null) this.mode.SetText(
                DatabaseManager.GetSource<string>(x => string.Format("{0}, {1}",
                                                                     LocalizationSystem.Get(x.GetModTypeLocalization((MW2.Gameplay.Modules.Mods.ModType)historyItem.winMode)),
                                                                     LocalizationSystem.Get(x.GetModeLocalization((MapMode)historyItem.mode))
                                                                    )
                                                 )
            );
            
            // The rating always shows the local user's score, whichever profile's history is
            // listed. If that user is not among the players, a hyphen is shown.
            var userId = MW2.Managers.SocialUtils.GetActive().GetLocalProfile().serverUserId;
            IEnumerable<HistoryListTO.HistoryItem.Player> players = historyItem.players;
            var userPlayer = players.FirstOrDefault(x => x.userInfo.userId == userId);
            if (this.rating != null && userPlayer != null) {
                // Zero shows a hyphen. A positive score gets an explicit plus, so 5 becomes "+5",
                // while -3 stays "-3".
                if (userPlayer.score == 0) {
                    this.rating.SetHyphenSymbol();
                } else {
                    this.rating.SetText((userPlayer.score > 0) ? string.Format("+{0}", userPlayer.score) : string.Format("{0}", userPlayer.score));
                }
            } else if (this.rating != null) {
                this.rating.SetHyphenSymbol();
            }

            if (this.ratingContainer != null) this.ratingContainer.ShowHide(showRating);
            
            this.list.BeginLoad();
            // Player rows are built asynchronously. Each row's server-info callback opens the
            // profile screen for that player.
            this.list.SetItemsAsync<ReplaysItemPlayerComponent>(this.historyItem.players.Length, () => {

                this.list.EndLoad();
                
            }, (item, idx) => {

                item.NavigationSetCustomContainer(this.rootComponent as IWindowNavigation);
                item.SetInfo(historyItem.mapId, historyItem.players[idx], serverInfo => {
                    
                    WindowSystem.Show<ProfileScreen>(x => x.OnParametersPass(serverInfo));

                });
                item.Show();

            });
            
            // Runs last, after historyItem has been stored, because it reads the stored entry.
            this.ShowHideButtons();

        }

    }

}
