/*
 * A statistics window for the profile passed in before showing, with a hero grid, a statistic grid
 * and an "all" checkbox button. Showing it fills the hero grid and then clicks the all button, so
 * the overall statistics appear first. Picking a hero unchecks all and shows that hero's
 * statistics taken from the profile. Pressing all checks the button, clears the hero selection and
 * shows the profile's overall statistics.
 */
using MW2.Database;
using MW2.Database.Map;
using MW2.Database.Managers;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.UI.Mobile.Profile.Statistics.Components;
using UnityEngine.UI.Windows;
using UnityEngine.Events;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.UI.Mobile.Profile.Statistics
{
    public class StatisticsScreen : StatisticsScreenBase
    {
        private ButtonComponent backButton;
        private HeroesGridComponent heroesGrid;
        private StatisticGridComponent statisticGrid;
        private CheckboxButtonComponent allButton;

        private IProfile profile;
        
        public StatisticsScreen() {  }

        public void OnParametersPass(IProfile profile)
        {
            this.profile = profile;
        }

        public override void OnInit()
        {
            base.OnInit();

            this.GetLayoutComponent(LayoutTag.Content, out this.backButton);
            this.backButton.SetCallback(() => this.events.backButtonBehaviour.Call());

            this.GetLayoutComponent(LayoutTag.Content, out this.heroesGrid);
            // The grid reports the chosen hero here after marking it selected.
            this.heroesGrid.SetCallback(this.DoSelectHero);
            
            this.GetLayoutComponent(LayoutTag.Content, out this.statisticGrid);
            
            this.GetLayoutComponent(LayoutTag.Content, out this.allButton);
            this.allButton.SetCallback(this.DoShowAll);
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();

            this.UpdateAll();
            // The click runs DoShowAll, so the statistic grid holds the overall numbers before the
            // user picks any hero.
            this.allButton.Click();
        }

        public void UpdateAll()
        {
            this.SetInfo(this.profile);
        }

        public void SetInfo(IProfile profile)
        {
            this.profile = profile;

            this.heroesGrid.SetInfo(profile);
        }

        public void DoSelectHero(HeroesManager.HeroItem heroItem)
        {
            // Keeps the all button and a hero selection mutually exclusive; DoShowAll does the
            // reverse.
            this.allButton.SetUnchecked();
            
            var heroProfile = this.profile.GetHeroItem(heroItem.info);

            this.statisticGrid.SetInfo(heroProfile.statistic);
        }

        public void DoShowAll()
        {
            this.allButton.SetChecked();
            // -1 clears the hero grid's selection and rebuilds it with no item marked.
            this.heroesGrid.Select(-1);

            this.statisticGrid.SetInfo(this.profile.stat);
        }
    }
}
