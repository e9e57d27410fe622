/*
 * Factory that turns an AchievementInfo into the handler subclass named after its achievementType,
 * so each achievement's check lives in its own class. AchievementManager calls Create once per
 * database record and keeps the result in its handler array. Each member of AchievementType has a
 * case here. Adding a member means adding a subclass and a case, otherwise Create falls through to
 * null.
 */
namespace MW2.Managers.Achievement {
    using Database;
    using Database.Managers;
    using Gameplay;
    using ServerApi;
    using SocialPlatforms;
    using UnityEngine;

    public abstract partial class AchievementHandlerBase {

        /// <summary>
        /// Maps one type to one class and passes the same info to the base constructor, which keeps
        /// it as achievementInfo for the Steam and social platform calls.
        /// </summary>
        public static AchievementHandlerBase Create(AchievementInfo info) {
            switch (info.achievementType) {
                case AchievementManager.AchievementType.Finish15LevelsInCampaign:
                    return new Finish15LevelsInCampaign(info);
                case AchievementManager.AchievementType.FinishEpisode1:
                    return new FinishEpisode1(info);
                case AchievementManager.AchievementType.FinishEpisode2:
                    return new FinishEpisode2(info);
                case AchievementManager.AchievementType.Collect100StarsInCampaign:
                    return new Collect100StarsInCampaign(info);
                case AchievementManager.AchievementType.Collect200StarsInCampaign:
                    return new Collect200StarsInCampaign(info);
                case AchievementManager.AchievementType.CollectMaxStarsInCampaign:
                    return new CollectMaxStarsInCampaign(info);
                case AchievementManager.AchievementType.ThousandUnitsOnTheField:
                    return new ThousandUnitsOnTheField(info);
                case AchievementManager.AchievementType.Kill10000UnitsByTowers:
                    return new Kill10000UnitsByTowers(info);
                case AchievementManager.AchievementType.WinWithOnePoint:
                    return new WinWithOnePoint(info);
                case AchievementManager.AchievementType.CatchEnemyPointByHomeless:
                    return new CatchEnemyPointByHomeless(info);
                case AchievementManager.AchievementType.PahomEscape:
                    return new PahomEscape(info);
                case AchievementManager.AchievementType.Catch300EnemyPoints:
                    return new Catch300EnemyPoints(info);
                case AchievementManager.AchievementType.Collect5MoraleStars:
                    return new Collect5MoraleStars(info);
                case AchievementManager.AchievementType.MaxAttackLevel:
                    return new MaxAttackLevel(info);
                case AchievementManager.AchievementType.FirstWinInMultiplayer:
                    return new FirstWinInMultiplayer(info);
                case AchievementManager.AchievementType.Win10EnemiesInMultiplayer:
                    return new Win10EnemiesInMultiplayer(info);
                case AchievementManager.AchievementType.PlayInMultiplayerByAllHeroes:
                    return new PlayInMultiplayerByAllHeroes(info);
                case AchievementManager.AchievementType.FinishAllTutorials:
                    return new FinishAllTutorials(info);
            }
            // Reached only for a value outside the listed members, such as an integer cast to
            // AchievementType; the manager's handler array would then hold null for that record.
            return null;
        }
    }
}
