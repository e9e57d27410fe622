/*
 * Fires when every hero in local profile 0 has at least one game; the first hero with gamesCount 0
 * stops the check. An empty hero list passes the loop and returns true.
 */
using System.Collections.Generic;
using MW2.Database;
using MW2.Database.Managers;
using MW2.ServerApi;
using static MW2.ServerApi.HistoryListTO;
using MW2.Managers.SocialPlatforms;


namespace MW2.Managers.Achievement {
    public class PlayInMultiplayerByAllHeroes : AchievementHandlerBase {
        public PlayInMultiplayerByAllHeroes(AchievementInfo info) : base(info) {
        }
        public override bool CheckArrived(HistoryItem historyItem) {
            List<ProfileHero> heroes = ((IProfile)SocialUtils.GetActive().GetLocalProfile(0)).heroes;
            for (var i = 0; i < heroes.Count; i++) {
                var profileHero = heroes[i];
                if (profileHero.statistic.gamesCount == 0) return false;
            }
            return true;
        }

    }
}
