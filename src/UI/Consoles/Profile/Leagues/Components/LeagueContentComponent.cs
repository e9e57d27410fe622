/*
 * Drives a leaderboard view with two buttons: one for the user's own league and one for the last
 * league LeaguesManager returns. SetInfo stores the response callback and the index, resolves the
 * linked view and repeat button, and opens the current league. Each open disables the button for
 * the league being shown, rebinds all four callbacks and requests the board from NetworkManager. A
 * counter stamped on each request lets only the newest response, arriving while the component is
 * visible, fill the view and report the user's score, maximum place and points through onResponse.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using MW2.ServerApi;
using MW2.Menu.Components.Leagues;
using MW2.UI.Mobile.Components;
using MW2.Managers;
using MW2.UI.Input;

namespace MW2.UI.Consoles.Profile.Leagues.Components
{
	public class LeagueContentComponent : global::UnityEngine.UI.Windows.WindowComponent
	{
		public LinkerComponent repeatButtonLinker;
		private RepeatButtonComponent repeatButton;

		public ButtonComponent currentLeague;
		public ButtonComponent topLeague;
		public HotKeyComponent currentLeagueHotKey;
		public HotKeyComponent topLeagueHotKey;

		public LinkerComponent viewLinker;
		private LeaderboardViewComponent view;

		private Action<BoardTO.UserScore, int, int> onResponse;
		private int userLeagueIndex;

		/// <summary>
		/// This counter is incremented by each OpenLeague call and compared inside the response
		/// callback, so replies to older requests are dropped.
		/// </summary>
		private int iteration;

		public void SetInfo(long userId, int userLeagueIndex, Action<BoardTO.UserScore, int, int> onResponse)
		{
			this.onResponse = onResponse;
			this.userLeagueIndex = userLeagueIndex;

			var l = LeaguesManager.GetLeagues().Last();
			this.viewLinker.Get(ref this.view);
			this.repeatButtonLinker.Get(ref this.repeatButton);

			// The current league label shows a hyphen until a successful response names the user's
			// league.
			this.currentLeague.SetHyphenSymbol();
			this.topLeague.SetText(l.title);
			
			this.DoOpenCurrentLeague(userId);
		}

		public UnityEngine.UI.Windows.IWindowNavigation GetNavigationDefault()
		{
			return this.view.GetFirst();
		}

		public void DoOpenCurrentLeague(long userId)
		{
			this.currentLeague.SetDisabled();
			this.topLeague.SetEnabled();

			OpenLeague(userId, this.userLeagueIndex);
		}

		public void DoOpenTopLeague(long userId)
		{
			this.currentLeague.SetEnabled();
			this.topLeague.SetDisabled();

			var l = LeaguesManager.GetLeagues().Last();
			// With five distinct leagues, Last() is element 4 and IndexOf returns 4, so the top
			// league is requested by its array position.
			var index = System.Array.IndexOf(LeaguesManager.GetLeagues(), l);
			OpenLeague(userId, index);
		}

		private void OpenLeague(long userId, int leagueIndex)
		{
			++this.iteration;
			var thisIteration = this.iteration;
			
			this.currentLeague.SetCallback(() =>
			{
				this.DoOpenCurrentLeague(userId);
			});
			this.topLeague.SetCallback(() =>
			{
				this.DoOpenTopLeague(userId);
			});

			this.currentLeagueHotKey.SetCallback((delta, side) =>
			{
				this.DoOpenCurrentLeague(userId);
			});
			
			this.topLeagueHotKey.SetCallback((delta, side) =>
			{
				this.DoOpenTopLeague(userId);
			});
			
			this.view.BeginLoad();
			NetworkManager.GetLeaderBoard(userId, leagueIndex, response =>
			{
				if (this.IsVisible() == false) return;

				// Example: open the current league (iteration 1), then the top league (iteration
				// 2) before the first reply arrives. Reply 1 sees 1 != 2 and is ignored.
				if (thisIteration != this.iteration) return;

				// On error the repeat button replaces the view and onResponse is not called, so
				// the owner's follow-up work runs only after a successful load.
				if (response.WithError() == true)
				{
					this.repeatButton.Show();
					this.view.Hide();
				}
				else
				{
					this.view.SetLoadProgress(50);
					this.view.SetData(response.data.list, response.data.myList, userId, false, this.DoShowProfile, () =>
					{
						this.view.EndLoad();
						LeaguesManager.GetInfo(response, userId, (myScore, maxPlace, maxPoints) =>
						{
							if (myScore != null)
							{
								var league = LeaguesManager.GetLeagueByIndex(myScore.leagueIndex);
								if (league != null)
								{
									this.currentLeague.SetText(league.title);	
								}
							}
							
							this.onResponse(myScore, maxPlace, maxPoints);
						});
					});
				}
			});
		}

		public void DoShowProfile(LeaderboardViewComponent.Item item)
		{
			var userId = item.userScore.userId;
			
			UnityEngine.UI.Windows.WindowSystem.Show<global::MW2.UI.Consoles.Profile.Profile.ProfileScreen>(w =>
			{
				w.OnParametersPass(userId);
			});
		}
	}
}
