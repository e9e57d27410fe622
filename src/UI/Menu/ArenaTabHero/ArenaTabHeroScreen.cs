/*
 * Lets the player pick a hero for an arena match and then start matching. OnInit fetches the grid
 * and go button from the layout and wires them. Each show marks in the grid the hero held by local
 * profile 0. Every choice writes its client id back to that profile and refreshes the go button.
 * GoFight then reads the hero back from the profile, not from the grid, and passes the parameters
 * to the waiting screen.
 */
namespace MW2.UI.Menu.ArenaTabHero
{
    using MW2.Database;
    using MW2.Managers;
    using MW2.Managers.Multiplayer;
    using MW2.UI.BattlePreparing.Waiting;
    using MW2.UI.Menu.Components;
    using UnityEngine.UI.Windows;

    /// <summary>
    /// Hero choice for an arena match: the chosen hero goes into the local profile, and go starts
    /// matching for a rating match under the current arena conditions.
    /// </summary>
    public class ArenaTabHeroScreen : MenuContainer
    {
        private HeroesGridComponent grid;
        private GoButtonComponent goButton;

        public override void OnInit()
        {
            base.OnInit();

            this.GetLayoutComponent(out this.grid);
            this.GetLayoutComponent(out this.goButton);

            this.grid.Init(HeroesManager.GetItems(), this.OnHeroChanged);
            this.goButton.SetCallback(this.GoFight);
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();

            // This runs on every show, not only at init, so the grid follows a profile changed
            // elsewhere since the last visit.
            this.grid.OnClick(SocialUtils.GetActive().GetLocalProfile(0).GetHeroInfo());
        }

        private void OnHeroChanged(HeroInfo heroInfo)
        {
            SocialUtils.GetActive().GetLocalProfileForEdit(0).SetHeroClientId(heroInfo.clientId);
            // The button is refreshed after the profile already holds the new hero.
            this.goButton.UpdateState();
        }

        private void GoFight()
        {
            var parameters = new MultiplayerManager.Matching.Parameters().FillForRatingMatch();
            parameters.FillHeroFromProfile(SocialUtils.GetActive().GetLocalProfile(0));
            // Arena conditions are read when go is pressed, not when the screen was opened.
            parameters.conditions = ArenaManager.GetConditions();

            WindowSystem.Show<WaitingScreen>(x => x.OnParametersPass(parameters));
            // The waiting screen is shown first, then this screen hides itself.
            this.Hide();
        }
    }
}
