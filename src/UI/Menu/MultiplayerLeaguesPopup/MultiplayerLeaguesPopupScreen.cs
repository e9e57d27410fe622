/*
 * Loads one league's leaderboard around a given user and opens a player's profile from a row.
 * League and user come from OnParametersPass or, with no parameters, from the local player's
 * league and server id. OnShowBegin sets the title, puts the view into loading, asks the server
 * for the board and fills the view. When the request fails, it ends loading and hides the view
 * instead. Each row click goes to OnItemClick, which opens the profile popup for that row's user
 * id.
 */
namespace MW2.UI.Menu.MultiplayerLeaguesPopup
{
    using System;
    using MW2.Database;
    using MW2.Managers;
    using MW2.Menu.Components.Leagues;
    using MW2.UI.Menu.ProfilePopup;
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Components;

    /// <summary>
    /// Desktop popup with the leaderboard of a league around a user (the local player's own league
    /// when nothing is passed). A row opens that player's profile.
    /// </summary>
    public class MultiplayerLeaguesPopupScreen : MenuContainer
    {
        private TextComponent header;
        private LeaderboardViewComponent leaderboard;
        private ButtonComponent closeButton;

        private LeagueInfo league;
        private long userId;

        public void OnParametersPass(LeagueInfo league, long userId)
        {
            this.league = league;
            this.userId = userId;
        }

        public override void OnEmptyPass()
        {
            base.OnEmptyPass();

            this.league = LeaguesManager.GetMyLeague();
            this.userId = SocialUtils.GetActive().GetLocalProfile(0).serverUserId;
        }

        public override void OnInit()
        {
            base.OnInit();

            this.GetLayoutComponent(out this.header);
            this.GetLayoutComponent(out this.leaderboard);
            this.GetLayoutComponent(out this.closeButton);
            // Close does exactly what the back button does.
            this.closeButton.SetCallback(this.events.backButtonBehaviour.Call);
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();

            this.header.SetText(this.league.title);

            // The server is asked by the league's position in LeaguesManager.GetLeagues(). A
            // league not found in that array gives -1 from Array.IndexOf.
            var leagueIndex = Array.IndexOf(LeaguesManager.GetLeagues(), this.league);
            this.leaderboard.BeginLoad();
            NetworkManager.GetLeaderBoard(this.userId, leagueIndex, response =>
            {
                if (response.WithError() == true)
                {
                    // Loading is ended before hiding, so the error path also leaves the loading
                    // state.
                    this.leaderboard.EndLoad();
                    this.leaderboard.Hide();
                    return;
                }

                // EndLoad is handed to SetData rather than called here, so loading stays on until
                // SetData calls it back.
                this.leaderboard.SetData(response.data.list, response.data.myList, this.userId, false, this.OnItemClick, this.leaderboard.EndLoad);
            });
        }

        private void OnItemClick(LeaderboardViewComponent.Item item)
        {
            WindowSystem.Show<ProfilePopupScreen>(x => x.OnParametersPass(item.userScore.userId));
        }
    }
}
