/*
 * Popup that shows one league's details. OnParametersPass stores the league before display, and
 * OnInit resolves the NewLeagueComponent from the layout. Each OnShowBegin resets the console keys
 * to a back button and passes the stored league to that component, so the parameters must be
 * passed before the popup is shown.
 */
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Modules;

namespace MW2.UI.Menu.NewLeaguePopup
{
    public class NewLeaguePopupScreen : NewLeaguePopupScreenBase
    {
        private MW2.UI.Menu.NewLeaguePopup.Components.NewLeagueComponent viewInfo;
        private MW2.Database.LeagueInfo leagueInfo;

        public NewLeaguePopupScreen()
            : base()
        {

        }

        public void OnParametersPass(MW2.Database.LeagueInfo leagueInfo)
        {
            this.leagueInfo = leagueInfo;
        }

        public override void OnInit()
        {
            base.OnInit();

            this.GetLayoutComponent(out this.viewInfo);
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();

            // The ConsoleKeys module is optional. Without it, only the league info is applied.
            var keys = this.GetModule<ConsoleKeys>();
            if (keys != null)
            {
                keys.Clear();
                keys.AddBackButton();
            }

            this.viewInfo.SetInfo(this.leagueInfo);
        }
    }
}
