/*
 * Episode selection screen for the campaign. Each time it is shown, it fills a list with the
 * enabled campaign groups and wires up a movies button. It also sets up console key hints and
 * navigation. Clicking a group hides this screen and flows to the campaign map with that group's
 * data. The movies button flows to the campaign video screen, and back returns to the main
 * console.
 */
using System.Linq;
using MW2.UI.Consoles.Campaign.CampaignEpisodeSelection.Components;
using MW2.UI.Screens;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Modules;

namespace MW2.UI.Consoles.Campaign.CampaignEpisodeSelection
{

    public class CampaignEpisodeSelectionScreen : CampaignEpisodeSelectionScreenBase, IConsoleSelector {

        private CampaignListComponent list;
        private ButtonComponent moviesButton;

        public override void OnInit() {

            base.OnInit();

            // Both components are resolved once here, and OnShowBegin and GetNavigationDefault
            // rely on them.
            this.GetLayoutComponent(out this.list);
            this.GetLayoutComponent(out this.moviesButton);

        }

        public override void OnBackButtonAction() {

            base.OnBackButtonAction();

            this.FlowHideMainConsole();

        }

        public override void OnShowBegin(){
            base.OnShowBegin();
            // The list is rebuilt on every show from groups whose enabled flag is set, so groups
            // toggled elsewhere appear or vanish on the next show.
            this.list.SetInfo(MW2.Managers.CampaignManager.GetCampaignMapInfoGroups().Where(x => x.enabled).ToArray(), this.DoCampaignOpen);
            this.moviesButton.SetCallback(this.DoMoviesOpen);

            {
                var keys = this.GetModule<ConsoleKeys>();
                if (keys != null)
                {
                    keys.Clear();
                    keys.AddBackButton();
                    keys.AddAction();
                    keys.RegisterInput(() =>
                    {
                        // On input the selector starts at the list's first item and moves along
                        // the vertical axis.
                        keys.AddSelector(this.GetNavigationDefault(), ConsoleKeys.Axis.Vertical);
                    });
                    keys.RegisterNoInput(() =>
                    {
                    });
                    keys.ChangeInput();
                }
            }

            {
                var keys = this.GetModule<NoConsoleKeys>();
                if (keys != null)
                {
                    keys.SetBackCallback();
                }
            }
        }
        public IWindowNavigation GetNavigationDefault() {

            // Returns item 0, so the list must be filled before the selector asks for it.
            return this.list.GetItem<IWindowNavigation>(0);

        }
        public void DoCampaignOpen(MW2.Database.CampaignMapInfo data) {
            this.FlowHideCampaignMap(data);
        }
        public void DoMoviesOpen() {
            FlowHideCampaignVideo();
        }
    }

}
