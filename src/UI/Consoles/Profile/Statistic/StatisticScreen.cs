/*
 * Console screen showing a profile's statistics through a hero grid, a statistic grid and user
 * info. On show it fills the components from the stored profile, selects the first hero slot, and
 * then shows the profile's overall statistics. Selecting a hero that has info shows that hero's
 * statistics taken from the profile; selecting one without info falls back to the overall
 * statistics. Console input gets a vertical selector rooted at the first hero cell.
 */
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Animations;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Modules;
using UnityEngine.UI.Windows.Plugins.Flow;
using UnityEngine.UI.Windows.Plugins.Localization;
using MW2.Database;
using MW2.Database.Managers;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.ServerApi;
using MW2.UI.Components;
using MW2.UI.Consoles.Profile.Statistic;
using MW2.UI.Mobile.Profile.Statistics.Components;

namespace MW2.UI.Consoles.Profile.Statistic {
    public class StatisticScreen : StatisticScreenBase, IConsoleSelector {

        private HeroesGridComponent heroesGrid;
        private StatisticGridComponent statisticGrid;
        private UserInfoComponent userInfo;

        private IProfile profile;

        public void OnParametersPass(IProfile profile) {

            this.profile = profile;
            
        }

        public override void OnInit() {

            base.OnInit();

            // All three components are looked up under the same Main tag. The hero grid's
            // selection callback is wired once here, not on each show.
            this.GetLayoutComponent(out this.heroesGrid, LayoutTag.Main);
            this.heroesGrid.SetCallback(this.DoSelectHero);
            this.GetLayoutComponent(out this.statisticGrid, LayoutTag.Main);
            this.GetLayoutComponent(out this.userInfo, LayoutTag.Main);

        }

        public override void OnShowBegin() {

            base.OnShowBegin();

            // Order matters: the grid is filled before Select(0), and DoShowAll runs last so the
            // overall statistics end up shown even if the selection changed the statistic grid.
            this.UpdateAll();
            this.heroesGrid.Select(0);
            this.DoShowAll();
            
            var consoleKeys = this.GetModule<ConsoleKeys>();
            if (consoleKeys != null) {
                
                consoleKeys.Clear();
                
                consoleKeys.AddAction();
                consoleKeys.AddBackButton();

                consoleKeys.RegisterInput(() => {
                    
                    consoleKeys.AddSelector(this.GetNavigationDefault(), ConsoleKeys.Axis.Vertical);
                    
                });
                consoleKeys.RegisterNoInput(() => {});
                consoleKeys.ChangeInput();
                
            }
            
            var noConsoleKeys = this.GetModule<NoConsoleKeys>();
            if (noConsoleKeys != null) {
                
                noConsoleKeys.SetBackCallback(null);
                
            }
            
        }

        public IWindowNavigation GetNavigationDefault() {

            return this.heroesGrid.list.GetItem<IWindowNavigation>(0);

        }

        public void UpdateAll() {
            
            this.SetInfo(this.profile);
            
        }

        public void SetInfo(IProfile profile) {
            
            this.profile = profile;
            
            this.heroesGrid.SetInfo(profile);
            this.userInfo.SetInfo(this.profile);
            
        }

        public void DoSelectHero(HeroesManager.HeroItem heroItem) {
            
            // A hero item with null info falls back to the profile totals.
            if (heroItem.info == null) {
                
                this.DoShowAll();
                return;
                
            }
            
            // Requires a non-null profile, because hero statistics are read from the profile
            // rather than from the grid item.
            var hero = this.profile.GetHeroItem(heroItem.info);
            this.statisticGrid.SetInfo(hero.statistic);
            
        }
        
        public void DoShowAll() {
            
            // Also requires a non-null profile, since it reads the profile's overall stat.
            this.statisticGrid.SetInfo(this.profile.stat);
            
        }

    }

}
