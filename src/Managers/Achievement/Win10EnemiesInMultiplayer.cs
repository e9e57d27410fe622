/*
 * Sums victoryCount over all heroes of local profile 0 and fires at 10 or more, so 4 wins with one
 * hero and 6 with another count. historyItem is not read.
 */
using MW2.Database;
using MW2.Database.Managers;
using MW2.ServerApi;
using static MW2.ServerApi.HistoryListTO;
using MW2.Managers.SocialPlatforms;


namespace MW2.Managers.Achievement {
    public class Win10EnemiesInMultiplayer : AchievementHandlerBase {
        public Win10EnemiesInMultiplayer(AchievementInfo info) : base(info) {
        }
        public override bool CheckArrived(HistoryItem historyItem) {
            var heroes = ((IProfile)SocialUtils.GetActive().GetLocalProfile(0)).heroes;
            var wins = 0;
            for (var i = 0; i < heroes.Count; i++) {
                var profileHero = heroes[i];
                wins += profileHero.statistic.victoryCount;
            }

            return wins >= 10;
        }
    }
}
