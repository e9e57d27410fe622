/*
 * Fires once any hero in local profile 0 has a victoryCount above zero. The heroes list is reached
 * through the IProfile cast, an empty list never fires, and historyItem is not read.
 */
using System.Collections.Generic;
using MW2.Database;
using MW2.Database.Managers;
using MW2.ServerApi;
using static MW2.ServerApi.HistoryListTO;
using MW2.Managers.SocialPlatforms;


namespace MW2.Managers.Achievement {
    public class FirstWinInMultiplayer : AchievementHandlerBase {
        public FirstWinInMultiplayer(AchievementInfo info) : base(info) {
        }

        public override bool CheckArrived(HistoryItem historyItem) {
            List<ProfileHero> heroes = ((IProfile)SocialUtils.GetActive().GetLocalProfile(0)).heroes;
            for (var i = 0; i < heroes.Count; i++) {
                var profileHero = heroes[i];
                if (profileHero.statistic.victoryCount > 0) return true;
            }
            return false;
        }
    }
}
