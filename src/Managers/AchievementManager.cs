/*
 * Creates one achievement handler per AchievementInfo record during late initialization and
 * forwards game events to them through static entry points. ProcessAchievements hands a history
 * item to each handler in array order, and each handler activates itself at most once. The Test
 * and Clear methods set or clear the Steam achievement of one handler by index, or of every
 * handler. Each commits with a single StoreStats call. MergeData merges the server's achievement
 * and statistic data into the local profile's bin data, using empty transfer objects when the
 * server sent none, then runs the callback.
 */
using Steamworks;

namespace MW2.Managers {
    using System;
    using System.Collections;
    using Achievement;
    using Database;
    using Database.Managers;
    using Gameplay;
    using ServerApi;
    using static ServerApi.HistoryListTO;
    using SocialPlatforms;
    using static SocialPlatforms.BinData;
    using Types;
    using UnityEngine;

    public class AchievementManager : BaseManager<AchievementManager> {

        /// <summary>
        /// Filled by Init in the order the database returns the records; the index taken by
        /// TestAchievement refers to this order.
        /// </summary>
        private AchievementHandlerBase[] achievementHandlers;

        /// <summary>
        /// Init runs synchronously before the base coroutine is returned, so the handlers exist by
        /// the time late initialization completes.
        /// </summary>
        public override IEnumerator InitializeLate(Action callback) {
            this.Init();
            return base.InitializeLate(callback);
        }

        public void TestAchievement(int index) {
            if (index < 0 || index >= achievementHandlers.Length) return;
            // SetAchievement changes the local Steam state and StoreStats sends it; without
            // StoreStats the change is not uploaded.
            SteamUserStats.SetAchievement(this.achievementHandlers[index].achievementInfo.steamId);
            SteamUserStats.StoreStats();
        }

        public void TestAchievements() {
            for (var i = 0; i < this.achievementHandlers.Length; i++) {
                SteamUserStats.SetAchievement(this.achievementHandlers[i].achievementInfo.steamId);
            }
            SteamUserStats.StoreStats();
        }
        
        public void ClearAchievements() {
            for (var i = 0; i < this.achievementHandlers.Length; i++) {
                SteamUserStats.ClearAchievement(this.achievementHandlers[i].achievementInfo.steamId);
            }
            SteamUserStats.StoreStats();
        }

        private void Init() {
            // A null filter is passed, and each returned record gets a handler at the same
            // position.
            var infos = DatabaseManager.GetFiltered<AchievementInfo>(null);
            this.achievementHandlers = new AchievementHandlerBase[infos.Length];
            for (var i = 0; i < this.achievementHandlers.Length; i++) {
                this.achievementHandlers[i] = AchievementHandlerBase.Create(infos[i]);
            }
        }

        private void ProcessAchievements_INTERNAL(HistoryItem historyItem) {
            for (var i = 0; i < this.achievementHandlers.Length; i++) {
                this.achievementHandlers[i].Process(historyItem);
            }
        }

        private void CheckAndActivate_INTERNAL() {
            for (var i = 0; i < this.achievementHandlers.Length; i++) {
                this.achievementHandlers[i].CheckAndActivate();
            }
        }

        /// <summary>
        /// Both static wrappers go through instance, so they need the manager to be initialized
        /// first.
        /// </summary>
        public static void ProcessAchievements(HistoryItem historyItem) {
            instance.ProcessAchievements_INTERNAL(historyItem);
        }

        public static void CheckAndActivate() {
            instance.CheckAndActivate_INTERNAL();
        }

        public static void MergeData(ProfileResponseTO profile, Action callback) {
            var socialPlatform = SocialUtils.GetActive();
            var localProfile = socialPlatform.GetLocalProfileForEdit(0);
            var achievementsData = (profile.data == null || profile.data.achievements == null) ? new ServerApi.ClientDataTO.AchievementsTO() : profile.data.achievements;
            var achievements = localProfile.binData.achievements ?? new Achievements();
            achievements.Merge(achievementsData);
            var statisticsData = (profile.data == null || profile.data.statistics == null) ? new ServerApi.ClientDataTO.CollectedStatisticsTO() : profile.data.statistics;
            var statistics = localProfile.binData.statistics ?? new CollectedStatistics();
            statistics.Merge(statisticsData);
            callback.Invoke();
        }
        
        /// <summary>
        /// Activate stores each member's integer value as the profile item id, so reordering or
        /// inserting members changes the ids of achievements already stored.
        /// </summary>
        public enum AchievementType {
            Finish15LevelsInCampaign,
            FinishEpisode1,
            FinishEpisode2,
            PahomEscape,
            Collect100StarsInCampaign,
            Collect200StarsInCampaign,
            CollectMaxStarsInCampaign,
            PlayInMultiplayerByAllHeroes,
            ThousandUnitsOnTheField,
            WinWithOnePoint,
            FirstWinInMultiplayer,
            Collect5MoraleStars,
            CatchEnemyPointByHomeless,
            MaxAttackLevel,
            Win10EnemiesInMultiplayer,
            Catch300EnemyPoints,
            Kill10000UnitsByTowers,
            FinishAllTutorials
        }

    }
}
