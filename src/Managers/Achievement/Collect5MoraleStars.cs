using MW2.Database;
using MW2.Database.Managers;
using MW2.ServerApi;
using static MW2.ServerApi.HistoryListTO;
using MW2.Managers.SocialPlatforms;
using UnityEngine;

namespace MW2.Managers.Achievement {
    public class Collect5MoraleStars : AchievementHandlerBase {
        public Collect5MoraleStars(AchievementInfo info) : base(info) {
        }
        /// <summary>
        /// Met when the local player's MaxMoraleStars statistic for the current battle is 5 or more; the
        /// epsilon allows for float rounding.
        /// </summary>
        public override bool CheckArrived(HistoryItem historyItem) {
            var battle = Gameplay.Battle.current;
            if (battle == null) return false;
            var index = battle.players.firstLocalPlayer.index;
            var value = battle.results.matchStatistic[index].Get(Gameplay.PlayerStatistic.Key.MaxMoraleStars);
            return value >= 5f - Mathf.Epsilon;
        }
    }
}
