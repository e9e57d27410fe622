/*
 * Builds the end-match player list. In FFA all rows share ffaContainer; in COOP each player's row
 * goes to their team's container, and that team's win or lost header is shown. Rows that can open
 * a profile pass the player's user id to onProfileOpen.
 */
using MW2.Database;
using MW2.Database.Managers;
using MW2.Managers;
using static MW2.ServerApi.HistoryListTO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.Multiplayer.EndMatch.Components {
	public class PlayersComponent : ListComponent {
        public GameObject ffaContainer;

        public GameObject[] coopTeamContainers;

        public WindowComponent[] coopTeamWinHeaders;
        public WindowComponent[] coopTeamLostHeaders;

		public void SetInfo(HistoryItem historyItem, System.Action<long> onProfileOpen) {
			const bool IS_TRUE = true; 

            Database.Map.Mode mode = historyItem.GetMode();

            // content starts at ffaContainer and is pointed at another container before each
            // AddItem.
            content = ffaContainer;
            content.SetActive(true);

			for (int i = 0; i < historyItem.players.Length; i++) {
				// Each closure needs its own copy of i, because C# shares one for-loop variable
				// across all iterations.
				int index = i;
				HistoryItem.Player player = historyItem.players[index];

				if (mode == Database.Map.Mode.COOP) {
					// Teams are numbered from 1, so team 2 uses coopTeamContainers[1].
					int teamIndex = player.playerInfo.team - 1;
					content = coopTeamContainers[teamIndex];
					content.SetActive(true);
					ffaContainer.SetActive(false);
					
					// The header is set again for each player of the team, so the last player in
					// that team decides which header shows.
					coopTeamWinHeaders[teamIndex].ShowHide(player.win == IS_TRUE);
					coopTeamLostHeaders[teamIndex].ShowHide(player.win == false);
				}

				var itemComponent = AddItem<PlayersItemComponent>(true);
				// The row gets a tap action only when its SetInfo reports that the profile can be
				// opened.
				if (itemComponent.SetInfo(index, historyItem.players[index], mode == Database.Map.Mode.FFA)) {
					itemComponent.SetCallback(() => {
						onProfileOpen(historyItem.players[index].userInfo.userId);
					});
				} else {
					itemComponent.RemoveAllCallbacks();
				}
			}
		}
	}
}
