/*
 * Achievement record: a name, social and Steam identifiers, and the type that selects its handler.
 */
using MW2.Managers;

namespace MW2.Database {
    public class AchievementInfo : DatabaseServerItem<AchievementInfo> {
        public string achievementName;
        public string socialId;
        public string steamId;
        public AchievementManager.AchievementType achievementType;
    }
}
