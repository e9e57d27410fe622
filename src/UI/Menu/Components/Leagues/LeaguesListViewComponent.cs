using MW2.Database;
using MW2.Extensions;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.ServerApi;
using UnityEngine;
using UnityEngine.Extensions;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Menu.Components.Leagues {
	/// <summary>
	/// Lists the leagues in reverse order and highlights the local player's league.
	/// </summary>
	public class LeaguesListViewComponent : ListComponent {

		// создание таба происходит в момент создания окна 
		//поэтому мы должны сделать этот список до того как будет отображены эти данные
		public override void OnInit() {
			base.OnInit();

			LeagueInfo[] leagues = LeaguesManager.GetLeagues();
			LeagueInfo[] reverted = leagues.Reverse();
			this.SetItems<LeaguesListCellComponent>(reverted.Length,
				(item, index) => {
					item.SetTransformAs(this.source);
					// The highlight compares against the index in the original array, because
					// leagueIndex refers to that order and not to the reversed one.
					item.SetInfo(reverted[index],
						SocialUtils.GetActive().GetLocalProfile().leagueIndex == System.Array.IndexOf(leagues, reverted[index]));
				});
		}
	}
}
