/*
 * Leagues console screen for one user. The flow passes in a user id and a league index before
 * showing, and each show hands them to the content component and waits for its response. The info
 * panel is hidden immediately when the show begins and comes back only if the response carries the
 * user's score. The console key bindings are rebuilt inside the same callback, so they are set
 * only after a successful load.
 */
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Modules;
using MW2.UI.Consoles.Profile.Leagues.Components;
using MW2.ServerApi;

namespace MW2.UI.Consoles.Profile.Leagues
{
	public class LeaguesScreen : global::MW2.UI.Consoles.Profile.Leagues.LeaguesScreenBase, UnityEngine.UI.Windows.Modules.IConsoleSelector
	{
		private global::MW2.UI.Consoles.Profile.Leagues.Components.LeagueInfoComponent leagueInfo;
		private global::MW2.UI.Consoles.Profile.Leagues.Components.LeagueContentComponent leagueView;

		private long userId;
		private int userLeagueIndex;

		public void OnParametersPass(long userId, int userLeagueIndex)
		{
			this.userId = userId;
			this.userLeagueIndex = userLeagueIndex;
		}

		public override void OnInit()
		{
			base.OnInit();
			
			this.GetLayoutComponent(out this.leagueInfo);
            // Setting showOnStart to false keeps the info root hidden on its first appearance
            // until score data exists.
            this.leagueInfo.GetLayoutRoot().showOnStart = false;

            this.GetLayoutComponent(out this.leagueView);
		}

		public UnityEngine.UI.Windows.IWindowNavigation GetNavigationDefault()
		{
			return this.leagueView.GetNavigationDefault();
		}
		
		public override void OnShowBegin()
		{
			base.OnShowBegin();

			this.leagueInfo.GetLayoutRoot().Hide(AppearanceParameters.Default().ReplaceImmediately());
			
			this.leagueView.SetInfo(this.userId, this.userLeagueIndex, (myScore, maxScore, maxPoints) =>
			{
				if (myScore != null)
				{
					this.leagueInfo.SetInfo(myScore);
					this.leagueInfo.GetLayoutRoot().Show(AppearanceParameters.Default().ReplaceResetAnimation());
				}

				var consoleKeys = this.GetModule<ConsoleKeys>();
				if (consoleKeys != null)
				{
					consoleKeys.Clear();
					consoleKeys.AddAction();
					consoleKeys.AddBackButton();
					consoleKeys.RegisterInput(() =>
					{
						// The selector start point is resolved through the content component to
						// view.GetFirst(), and it is requested only after the view has received
						// its data.
						consoleKeys.AddSelector(this.GetNavigationDefault(), ConsoleKeys.Axis.Vertical);
					});
					consoleKeys.RegisterNoInput(() =>
					{
					});
					consoleKeys.ChangeInput();
				}
                
				var noConsoleKeys = this.GetModule<NoConsoleKeys>();
				if (noConsoleKeys != null)
				{
					noConsoleKeys.SetBackCallback(null);
				}
			});
		}
	}
}
