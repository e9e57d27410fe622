namespace MW2.UI.TvOS.Main {

    using MW2.UI.BattlePreparing.Waiting;
    using MW2.UI.TvOS.HeroChooserFunction.HeroChooser;
    using MW2.UI.TvOS.Single.CampaignGrid;
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Components;
    using UnityEngine.UI.Windows.Plugins.Flow;

    /// <summary>
    /// tvOS main screen after login: single play opens the campaign grid; multiplayer opens the
    /// hero chooser function and, when it returns with a chosen hero, the matching screen.
    /// </summary>
    public class MainScreen : TvOSContainer {

        private ButtonComponent singleButton;
        private ButtonComponent multiplayerButton;

        public override void OnInit() {

            base.OnInit();

            this.GetLayoutComponent(out this.singleButton, LayoutTag.Tag0);
            this.GetLayoutComponent(out this.multiplayerButton, LayoutTag.Tag1);

            this.singleButton.SetCallback(this.OnSingle);
            this.multiplayerButton.SetCallback(this.OnMultiplayer);

        }

        public override void OnShowEnd() {

            base.OnShowEnd();

            // The tvOS menu is the platform's default window, as the console screens set theirs.
            WindowSystem.SetDefaultsForRuntime(this);

        }

        private void OnSingle() {

            WindowSystem.Show<CampaignGridScreen>();
            this.Hide();

        }

        private void OnMultiplayer() {

            var item = FlowSystem.GetAttachItem(0, 0);
            WindowSystem.Show<HeroChooserScreen>(w => {

                WindowSystem.RegisterFunctionCallback(w, index => this.OnHeroChooserReturn(w, index));

            }, item, w => w.OnParametersPass(HeroChooserScreen.Type.Rating));
            WindowSystem.OnDoTransition(item.index, 0, 0, false);

        }

        private void OnHeroChooserReturn(HeroChooserScreen chooser, int index) {

            // Leaving for the campaign grid (index 0) hides the chooser itself.
            if (index == 0) {
                this.Hide();
                return;
            }

            chooser.Hide();

            var result = chooser.result;
            if (result.onBackButton == true || result.disconnected == true) return;

            var parameters = chooser.matchParameters;
            WindowSystem.Show<WaitingScreen>(x => x.OnParametersPass(parameters));
            this.Hide();

        }

    }

}
