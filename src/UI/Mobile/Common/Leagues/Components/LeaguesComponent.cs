/*
 * List that builds one LeaguesItemComponent per league and marks the item whose index equals
 * selectedIndex. Passing -1 marks no item.
 */
using MW2.Database;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.Common.Leagues.Components
{
	public class LeaguesComponent : ListComponent
	{
		public void SetInfo(LeagueInfo[] leagueInfos, int selectedIndex)
		{
			this.SetItems<LeaguesItemComponent>(leagueInfos.Length, (item, index) =>
			{
				item.SetInfo(leagueInfos[index], selectedIndex == index);
				
				item.ShowHide(item.showOnStart);
			});
		}
	}
}
