/*
 * Compares the local player's UnitsDeadByTower statistic from the current battle's results with
 * 10000. It never fires without a current battle and does not read historyItem.
 */
using MW2.Database;
using MW2.Database.Managers;
using MW2.ServerApi;
using static MW2.ServerApi.HistoryListTO;
using MW2.Managers.SocialPlatforms;
using UnityEngine;

namespace MW2.Managers.Achievement {
    public class Kill10000UnitsByTowers : AchievementHandlerBase {
        public Kill10000UnitsByTowers(AchievementInfo info) : base(info) {
        }
        public override bool CheckArrived(HistoryItem historyItem) {
            var battle = Gameplay.Battle.current;
            if (battle == null) return false;
            // The first local player's index selects its row in matchStatistic.
            var index = battle.players.firstLocalPlayer.index;
            var value = battle.results.matchStatistic[index].Get(Gameplay.PlayerStatistic.Key.UnitsDeadByTower);
            return value >= 10000f;
        }
    }
}
