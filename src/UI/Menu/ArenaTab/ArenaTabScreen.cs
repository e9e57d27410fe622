/*
 * Shows the arena tab. When showing begins it displays a loader and requests arena data. On
 * success it fills the conditions and leaderboard components and swaps the loader for the content
 * once the leaderboard's callback runs. On error it swaps the loader for the error container.
 * OnInit must run first, because it finds the three containers and three components and wires the
 * go button to GoFight.
 */
using UnityEngine;
using UnityEngine.UI.Windows;

using MW2.UI.Menu.ArenaTabHero;
using MW2.UI.Menu.Components;
using MW2.UI.Menu.ArenaTab.Components;
using MW2.Menu.Components.Leagues;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.UI.Menu.TopMenu;
using MW2.UI.Menu.ProfilePopup;

namespace MW2.UI.Menu.ArenaTab
{
    public class ArenaTabScreen : ArenaTabScreenBase
    {
        /// <summary>
        /// Passed to the leaderboard together with DoProfileShow.
        /// </summary>
        public bool showPopupOnHover = false;

        WindowLayoutElement loaderContainer;
        WindowLayoutElement contentContainer;
        WindowLayoutElement errorContainer;

        LeaderboardViewComponent leaderboard;
        ArenaConditionsComponent conditions;
        GoButtonComponent goButton;

        public ArenaTabScreen()
        {
        }

        public override void OnInit()
        {
            base.OnInit();

            this.loaderContainer = this.GetLayoutContainer(LayoutTag.Tag7);
            this.contentContainer = this.GetLayoutContainer(LayoutTag.Tag3);
            this.errorContainer = this.GetLayoutContainer(LayoutTag.Tag6);

            this.GetLayoutComponent(out this.conditions);
            this.GetLayoutComponent(out this.leaderboard);
            this.GetLayoutComponent(out this.goButton);

            this.goButton.SetCallback(GoFight);
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();

            this.loaderContainer.Show();
            // Both are hidden at every show, so an earlier result is not left visible while
            // loading.
            this.contentContainer.Hide(true);
            this.errorContainer.Hide(true);
            this.leaderboard.BeginLoad();

            ArenaManager.GetData((ArenaManager.Arena arena)=> {

                if(arena.response.WithError())
                {
                    this.loaderContainer.Hide();
                    this.errorContainer.Show();
                }
                else
                {
                    this.conditions.SetInfo(arena);
                    // Uses the server user id of local profile 0 from the active social platform.
                    // The final callback enables and shows the go button, then reveals the
                    // content.
                    this.leaderboard.SetData(arena.response.data.board.list, arena.response.data.board.myList, SocialUtils.GetActive().GetLocalProfile(0).serverUserId, this.showPopupOnHover, DoProfileShow, ()=> {

                        this.goButton.SetGoButtonState(true);
                        this.goButton.Show();

                        this.loaderContainer.Hide();
                        this.contentContainer.Show();
                    });

                }

                // Runs on both the success and error paths.
                this.leaderboard.EndLoad();
            });
        }

        public void GoFight()
        {
            // Hides this tab through the flow to the hero arena tab. The returned screen then
            // takes the place of the top menu's last tab.
            var screen = this.FlowHideArenaTabHero();
            var topMenu = WindowSystem.FindOpened<TopMenuScreen>();
            topMenu.ReplaceLastTab(screen);
        }

        void DoProfileShow(LeaderboardViewComponent.Item item)
        {
            WindowSystem.Show<ProfilePopupScreen>(new object[] { item.userScore.userId });
        }
    }
}
