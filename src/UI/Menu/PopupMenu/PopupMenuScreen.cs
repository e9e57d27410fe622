/*
 * Runs the in-battle menu. The variant and pause flag come from OnParametersPass, or default to
 * OnlinePause without pausing. OnShowBegin shows restart only for the offline campaign variant and
 * pauses the current battle when asked, recording that in paused so OnHideBegin resumes only a
 * pause it made. Continue and the back button only hide. Restart hides, then restarts the local
 * game. Quit hides, then either unloads a replay back to the menu or disconnects from the server
 * and quits the battle.
 */
namespace MW2.UI.Menu.PopupMenu {

    using MW2.Gameplay;
    using MW2.Managers.Multiplayer;
    using MW2.UI.Gameplay.Gameplay;
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Components;

    /// <summary>
    /// Pause/quit menu of a battle. Continue closes it; restart (offline campaign only) restarts
    /// the map; quit leaves the battle (a replay goes straight back to the menu).
    /// </summary>
    public class PopupMenuScreen : MenuContainer {

        /// <summary>
        /// Of these values, this screen itself checks only OfflineCampaignPause, which shows the
        /// restart button.
        /// </summary>
        public enum Variant : byte {

            ReplayQuit,
            OfflineCampaignPause,
            OfflinePause,
            OnlinePause,

        }

        private ButtonComponent continueButton;
        private ButtonComponent restartButton;
        private ButtonComponent quitButton;

        private Variant variant;
        private bool pause;
        /// <summary>
        /// True only while this screen holds a pause it made itself, so hiding never resumes a
        /// battle paused by something else.
        /// </summary>
        private bool paused;

        public void OnParametersPass(Variant variant, bool pause) {

            this.variant = variant;
            this.pause = pause;

        }

        public override void OnEmptyPass() {

            base.OnEmptyPass();

            this.variant = Variant.OnlinePause;
            this.pause = false;

        }

        public override void OnInit() {

            base.OnInit();

            this.GetLayoutComponent(out this.continueButton, LayoutTag.Tag0);
            this.GetLayoutComponent(out this.restartButton, LayoutTag.Tag1);
            this.GetLayoutComponent(out this.quitButton, LayoutTag.Tag2);

            this.continueButton.SetCallback(this.OnContinue);
            this.restartButton.SetCallback(this.OnRestart);
            this.quitButton.SetCallback(this.OnQuit);
            // The back button acts as continue: it only closes the menu.
            this.events.backButtonBehaviour.SetCallback(this.OnContinue);

        }

        public override void OnShowBegin() {

            base.OnShowBegin();

            this.restartButton.ShowHide(this.variant == Variant.OfflineCampaignPause);

            // Pausing needs both the request and a running battle. With no battle, paused stays
            // false and nothing is resumed later.
            this.paused = this.pause == true && Battle.current != null;
            if (this.paused == true) Battle.current.Pause();

        }

        public override void OnHideBegin() {

            base.OnHideBegin();

            // Battle.current is checked again because the battle can be gone by the time the menu
            // hides.
            if (this.paused == true && Battle.current != null) Battle.current.Resume();
            this.paused = false;

        }

        private void OnContinue() {

            this.Hide();

        }

        private void OnRestart() {

            this.Hide();
            if (Battle.current != null) Battle.current.RestartLocalGame();

        }

        private void OnQuit() {

            this.Hide();

            // The battle is kept in a local because the disconnect callback runs later, when
            // Battle.current may differ.
            var battle = Battle.current;
            if (battle == null) return;

            if (battle.HasMode(Battle.Mode.Replay) == true) {

                // Battle.Quit does nothing in a replay, so the battle is unloaded here.
                var game = battle.GetRoot().GetWindow<GameplayScreen>();
                // Under the async loader the steps run strictly in sequence: UnloadPre, then
                // UnloadPost, then hiding the gameplay window, then QuitToMenu, whose completion
                // hides the loader.
                WindowSystem.ShowAsyncLoader(() => {

                    game.UnloadPre(() => {

                        game.UnloadPost();
                        game.Hide(() => {

                            game.QuitToMenu(false, MultiplayerCustomTab.ClientType.None, () => WindowSystem.HideAsyncLoader());

                        });

                    });

                });
                return;

            }

            // The disconnect handler is set to null before Disconnect, and the battle quits only
            // in Disconnect's callback.
            MultiplayerManager.SetOnDisconnectFromServer(null);
            MultiplayerManager.Disconnect(() => {

                battle.Quit(true);

            });

        }

    }

}
