using MW2.Database;
using MW2.Database.Managers;
using MW2.ServerApi;
using static MW2.ServerApi.HistoryListTO;
using MW2.Managers.SocialPlatforms;
using UnityEngine;

namespace MW2.Managers.Achievement {
    public class CatchEnemyPointByHomeless : AchievementHandlerBase {
        public CatchEnemyPointByHomeless(AchievementInfo info) : base(info) {
        }
        /// <summary>
        /// Needs a won match in which the local player's LastPointsCountWhenEnemyPointCatched is zero. An index missing from
        /// historyItem counts as not met.
        /// </summary>
        public override bool CheckArrived(HistoryItem historyItem) {
            var battle = Gameplay.Battle.current;
            if (battle == null) return false;
            var index = battle.players.firstLocalPlayer.index;
            if (index >= historyItem.players.Length) return false;
            if (historyItem.players[index].win == false) return false;
            var value = battle.results.matchStatistic[index].Get(Gameplay.PlayerStatistic.Key.LastPointsCountWhenEnemyPointCatched);
            return value <= Mathf.Epsilon;
        }
    }
}
