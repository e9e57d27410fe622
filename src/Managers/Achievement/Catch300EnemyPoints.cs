/*
 * Checks the local player's PointsCatched statistic in the current battle against 300; it ignores
 * historyItem and never fires without a current battle.
 */
using MW2.Database;
using MW2.Database.Managers;
using MW2.ServerApi;
using static MW2.ServerApi.HistoryListTO;
using MW2.Managers.SocialPlatforms;
using UnityEngine;

namespace MW2.Managers.Achievement {
    public class Catch300EnemyPoints : AchievementHandlerBase {
        public Catch300EnemyPoints(AchievementInfo info) : base(info) {
        }
        public override bool CheckArrived(HistoryItem historyItem) {
            var battle = Gameplay.Battle.current;
            if (battle == null) return false;
            // The first local player's index selects its row in the battle's matchStatistic.
            var index = battle.players.firstLocalPlayer.index;
            var value = battle.results.matchStatistic[index].Get(Gameplay.PlayerStatistic.Key.PointsCatched);
            return value > 300f - Mathf.Epsilon;
        }
    }
}
