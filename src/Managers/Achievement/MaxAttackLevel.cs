/*
 * Achievement for reaching a high attack level in one battle, read from the current battle's
 * results rather than from historyItem.
 */
using MW2.Database;
using MW2.Database.Managers;
using MW2.ServerApi;
using static MW2.ServerApi.HistoryListTO;
using MW2.Managers.SocialPlatforms;
using UnityEngine;

namespace MW2.Managers.Achievement {
    public class MaxAttackLevel : AchievementHandlerBase {
        public MaxAttackLevel(AchievementInfo info) : base(info) {
        }
        /// <summary>
        /// Met when the local player's MaxAttackLevel is 9 or more, allowing for float rounding.
        /// </summary>
        public override bool CheckArrived(HistoryItem historyItem) {
            var battle = Gameplay.Battle.current;
            // Without a running battle there are no statistics to read, so the check fails.
            if (battle == null) return false;
            // The first local player's index selects its row in matchStatistic.
            var index = battle.players.firstLocalPlayer.index;
            var value = battle.results.matchStatistic[index].Get(Gameplay.PlayerStatistic.Key.MaxAttackLevel);
            return value >= 9f - Mathf.Epsilon;
        }
    }
}
