/*
 * Menu screen that exposes one method per menu context and passes each call straight to its
 * BackgroundComponent. The animated backdrop then shows the state for campaign, multiplayer,
 * profile, replays, library or settings, or toggles blur.
 */
using MW2.UI.Consoles.Background.Components;
using MW2.UI.Screens;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Consoles.Background
{

    public class BackgroundScreen : BackgroundScreenBase {

        private BackgroundComponent background;

        public override void OnInit() {

            base.OnInit();

            // Resolves the BackgroundComponent from the layout. Every method below dereferences
            // it, so none of them may run before OnInit.
            this.GetLayoutComponent(out this.background);

        }

        /// <summary>
        /// Blur is set apart from the context states, so it can be switched on or off over whatever
        /// state is playing.
        /// </summary>
        public void SetBlur(bool state) {
            this.background.SetBlur(state);
        }
        public void OnCampaign() {
            this.background.OnCampaign();
        }
        public void OnMultiplayer(int players) {
            this.background.OnMultiplayer(players);
        }
        public void OnLocalMultiplayer(int players, MW2.Database.MapInfo.Mode mode) {
            this.background.OnLocalMultiplayer(players, mode);
        }
        public void OnProfile() {
            this.background.OnProfile();
        }
        public void OnReplays() {
            this.background.OnReplays();
        }
        public void OnLibrary() {
            this.background.OnLibrary();
        }
        public void OnSettings() {
            this.background.OnSettings();
        }

    }

}
