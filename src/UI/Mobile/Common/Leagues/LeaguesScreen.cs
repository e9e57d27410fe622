/*
 * Leagues screen that lists all leagues and loads a leaderboard for the user and league passed in.
 * Each show, and each press of the repeat button, runs Refresh. Refresh draws the league list with
 * nothing selected and then requests the leaderboard from the server. On an error, the repeat
 * button appears and the leaderboard is hidden. On success, the data goes to the leaderboard view,
 * and once that finishes the league list is redrawn with the user's league selected. Tapping a
 * leaderboard entry opens that user's profile popup.
 */
using MW2.Database;
using MW2.Managers;
using MW2.Menu.Components.Leagues;
using MW2.ServerApi;
using MW2.UI.Mobile.Components;
using MW2.UI.Mobile.Common.Leagues.Components;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.Common.Leagues
{
    using UI.Mobile.Profile.ProfilePopup;

	public class LeaguesScreen : LeaguesScreenBase
	{
		private LeaderboardViewComponent leaderboardView;
		private LeaguesComponent leaguesView;

		private ButtonComponent backButton;
		private RepeatButtonComponent repeatButton;

		private long userId;
		private int userLeagueIndex;

		/// <summary>
		/// The values are not reset on hide, so they persist across shows until this is called
		/// again.
		/// </summary>
		public void OnParametersPass(long userId, int userLeagueIndex)
		{
			this.userId = userId;
			this.userLeagueIndex = userLeagueIndex;
		}

		public override void OnInit()
		{
			base.OnInit();

			this.GetLayoutComponent(out this.backButton);
			this.backButton.SetCallback(this.events.backButtonBehaviour.Call);

			this.GetLayoutComponent(out this.repeatButton);
			this.repeatButton.SetCallback(this.Refresh);

			this.GetLayoutComponent(out this.leaderboardView);

			this.GetLayoutComponent(out this.leaguesView);
		}

		public override void OnShowBegin()
		{
			base.OnShowBegin();
			
			this.Refresh();
		}

		public void Refresh()
		{
			LeagueInfo[] leagues = LeaguesManager.GetLeagues();
			
			this.repeatButton.Hide();

			// An index of -1 matches no item, so no league is highlighted until the response
			// arrives.
			this.leaguesView.SetInfo(leagues, -1);

			this.leaderboardView.BeginLoad();
			NetworkManager.GetLeaderBoard(this.userId, this.userLeagueIndex, response =>
			{
				if (response.WithError() == true)
				{
					this.repeatButton.Show();
					this.leaderboardView.Hide();
				}
				else
				{
					this.leaderboardView.SetLoadProgress(50);

					this.leaderboardView.SetData(response.data.list, response.data.myList, this.userId, false, this.DoShowProfile, () =>
					{
						this.leaderboardView.EndLoad();
						
						LeaguesManager.GetInfo(response, this.userId, (myScore, maxPlace, maxPoints) =>
						{
							// When the user has no score, league 0 is highlighted.
							this.leaguesView.SetInfo(leagues, myScore == null ? 0 : myScore.leagueIndex);
						});
					});
				}
			});
		}

		private void DoShowProfile(LeaderboardViewComponent.Item item)
		{
			WindowSystem.Show<ProfilePopupScreen>(x => x.OnParametersPass(item.userScore.userId));
		}
	}
}
