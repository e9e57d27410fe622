/*
 * League panel in the multiplayer menu, showing the league header, icon and highlight, the local
 * player's place and rating, and a chooser for player count. OnInit and OnLocalizationChanged
 * derive lock states from the local profile's experience and the GDInt thresholds. They enable
 * chooser buttons and write tips that show the threshold and the missing experience. On show, the
 * last choice is restored from PlayerPrefs and the league board is requested, and the reply fills
 * place and rating. Init supplies the callbacks for player-count changes and league clicks.
 */
using System;
using MW2.Database;
using MW2.Extensions;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.Menu;
using MW2.Menu.MultiplayerCustomTab.Components;
using MW2.ServerApi;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.GameData;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.UI.Menu.Components.Leagues {
    public class LeaguesComponent : WindowComponent {
        public LinkerComponent header;
        public TextComponent placeValue;
        public TextComponent ratingValue;
        public LinkerComponent loader;
        public ButtonComponent leagueButton;
        public ImageComponent highlight;
        public GDInt game3Players;
        public GDInt game4Players;
        public LocalizationKey keyGameRandom;
        public LocalizationKey keyGame2Players;
        public LocalizationKey keyGame3Players;
        public LocalizationKey keyGame4Players;
        public LocalizationKey keyGameRandomLocked;
        public LocalizationKey keyGame3PlayersLocked;
        public LocalizationKey keyGame4PlayersLocked;

        public MapPreferencesChooserComponent players;

        Action<int> onPlayersChanged;
        Action onLeagueClick;

        public override void OnInit() {
            base.OnInit();

            // The chooser reports selections through OnPlayersChanged, which stores the index
            // before forwarding it.
            this.players.Init(this.OnPlayersChanged);

            var profile = SocialUtils.GetActive().GetLocalProfile();
            // Locked means experience is still below the threshold. Buttons 0 and 2 are compared
            // with game3Players, button 3 with game4Players, and button 1 is always enabled.
            bool isLocked3 = profile.experience < game3Players.Get();
            bool isLocked4 = profile.experience < game3Players.Get();
            bool isLocked34 = profile.experience < game4Players.Get();


            this.players.SetButtonState(0, !isLocked3);
            this.players.SetButtonState(1, true);
            this.players.SetButtonState(2, !isLocked4);
            this.players.SetButtonState(3, !isLocked34);

            this.OnLocalizationChanged();
        }

        public override void OnShowBegin() {
            base.OnShowBegin();

            this.loader.Show(true);
            this.header.Hide();
            this.leagueButton.Hide();

            // Restores the saved choice, defaulting to button 1 on first run.
            this.players.Select(PlayerPrefs.GetInt("LeaguesComponent.Selected", 1));
        }

        public override void OnShowEnd() {
            base.OnShowEnd();

            var league = LeaguesManager.GetMyLeague();
            this.highlight.SetImage(league.highlight);
            this.leagueButton.SetImage(league.GetIcon(IconSize.Large));
            this.leagueButton.SetCallback(() => { this.OnLeagueClick(); });
            // The hyphens stay as placeholders if the board errors or does not contain the local
            // player.
            this.placeValue.SetHyphenSymbol();
            this.ratingValue.SetHyphenSymbol();

            this.header.Get<TextComponent>().SetText(league.title);

            long myId = SocialUtils.GetActive().GetLocalProfile().serverUserId;
            NetworkManager.GetLeaderBoard(myId,
            SocialUtils.GetActive().GetLocalProfile().leagueIndex,
            (board) => {
                // On error only the loader is hidden, and the header and league button stay
                // hidden.
                if (board.WithError() ) {
                    loader.Hide();
                    return;
                }
                for (int i = 0; i < board.data.list.Count; i++) {
                    // Place is the 1-based index in the returned list, not the userScore.position
                    // field.
                    int place = i + 1;
                    var userScore = board.data.list[i];
                    if (userScore.userId == myId) {
                        this.placeValue.SetValue(place);
                        this.ratingValue.SetValue(userScore.score);
                        break;
                    }
                }
                this.loader.Hide();
                this.leagueButton.Show();
                this.header.Show();
            });
        }


        /// <summary>
        /// Runs from OnInit and again on each language change, so the tips are written in the
        /// current language.
        /// </summary>
        public override void OnLocalizationChanged() {
            base.OnLocalizationChanged();

            var profile = SocialUtils.GetActive().GetLocalProfile();
            bool isLocked3 = profile.experience < game3Players.Get();
            bool isLocked4 = profile.experience < game3Players.Get();
            bool isLocked34 = profile.experience < game4Players.Get();

            this.players.GetButton<ButtonWithTipComponent>(0).SetTextToTip(!isLocked3 ? this.keyGameRandom : this.keyGameRandomLocked);
            this.players.GetButton<ButtonWithTipComponent>(1).SetTextToTip(this.keyGame2Players);
            if (isLocked4) {
                // Locked tips also get the threshold and the missing experience, so a threshold of
                // 500 with 320 experience yields 500 and 180.
                this.players.GetButton<ButtonWithTipComponent>(2).SetTextToTip(
                    this.keyGame3PlayersLocked,
                    this.game3Players.Get(),
                    ( this.game3Players.Get()- profile.experience));
            }
            else {
                this.players.GetButton<ButtonWithTipComponent>(2).SetTextToTip(this.keyGame3Players);
            }
            if (isLocked34) {
                this.players.GetButton<ButtonWithTipComponent>(3).SetTextToTip(
                    this.keyGame4PlayersLocked,
                    this.game4Players.Get(),
                    (this.game4Players.Get() - profile.experience));
            }
            else {
                this.players.GetButton<ButtonWithTipComponent>(3).SetTextToTip(this.keyGame4Players);
            }
        }

        /// <summary>
        /// Both callbacks may stay unset, since the handlers below check for null before calling
        /// them.
        /// </summary>
        public void Init(Action<int> onPlayersChanged, Action onLeagueClick) {
            this.onPlayersChanged = onPlayersChanged;
            this.onLeagueClick = onLeagueClick;
        }

        void OnLeagueClick() {
            if(this.onLeagueClick != null) {
                this.onLeagueClick();
            }
        }

        void OnPlayersChanged(int index) {
            // Saved under the key that OnShowBegin reads, so the choice is restored the next time
            // the panel shows.
            PlayerPrefs.SetInt("LeaguesComponent.Selected", index);
            if(this.onPlayersChanged != null) {
                this.onPlayersChanged(index);
            }
        }
    }
}
