using System;
using System.Collections.Generic;
using MW2.Database;
using MW2.Managers;
using UnityEngine.UI.Windows.Components;

namespace MW2.BattlePreparing.Waiting.Components
{
    /// <summary>
    /// The players of the match being prepared, group by group (empty slots show a loader).
    /// </summary>
    public class PlayersListComponent : ListComponent
    {
        /// <summary>
        /// At most playersCount entries are shown.
        /// </summary>
        public void SetPlayers(MW2.Database.Map.Mode mode, int playersCount, List<PlayersGroup> groups)
        {
            var players = new List<Managers.Multiplayer.MultiplayerManager.Matching.Result.PlayerConnectionInfo>();
            for (int i = 0; i < groups.Count; ++i)
            {
                players.AddRange(groups[i].players);
            }
            var count = System.Math.Min(players.Count, playersCount);

            this.SetItems<PlayersListItemComponent>(count, (item, index) => item.SetInfo(players[index]));
        }

        public void HideLoaders()
        {
            this.ForEach<PlayersListItemComponent>((item, index) => item.HideLoader());
        }

        public void ShowProgress()
        {
            this.ForEach<PlayersListItemComponent>((item, index) => item.ShowProgress());
        }

        /// <summary>
        /// Sets the loading progress of the entries the predicate picks.
        /// </summary>
        public void SetProgress(Func<PlayersListItemComponent, bool> predicate, float progress)
        {
            this.ForEach<PlayersListItemComponent>((item, index) =>
            {
                if (predicate(item) == true) item.SetProgress(progress);
            });
        }
    }
}
