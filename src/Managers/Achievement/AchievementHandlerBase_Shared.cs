/*
 * Shared lifecycle of every achievement handler: Process asks the subclass's CheckArrived whether
 * the goal is met and, the first time it is, Activate records and reports the achievement. isDone
 * lives only in this object and starts false. It does not reflect achievements already stored in
 * the profile.
 */
using Steamworks;
using UnityEngine;

namespace MW2.Managers.Achievement {
    using Database;
    using static ServerApi.HistoryListTO;
    using SocialPlatforms;
    using static SocialPlatforms.BinData;

    public abstract partial class AchievementHandlerBase {

        protected AchievementHandlerBase(AchievementInfo info) {
            this.achievementInfo = info;
        }
        
        public AchievementInfo achievementInfo { get; protected set; }

        public AchievementManager.AchievementType achievementType => this.achievementInfo.achievementType;

        /// <summary>
        /// Set once the achievement is activated, so Process skips an achievement that is already
        /// done.
        /// </summary>
        public bool isDone { get; private set; }

        /// <summary>
        /// Adds an item to the editable local profile whose id is the integer value of
        /// achievementType. It then reports achievementInfo to the active social platform, and only
        /// then marks the handler done.
        /// </summary>
        protected void Activate() {
            var socialPlatform = SocialUtils.GetActive();
            var profile = socialPlatform.GetLocalProfileForEdit();
            var achievements = profile.binData.achievements;
            AchievementItem item;
            achievements.GetItems().Add(item = new AchievementItem {
                id = (int)this.achievementType
            });
            socialPlatform.AddAchievement(this.achievementInfo);
            this.isDone = true;
        }
        
        public void CheckAndActivate() {
            
        }

        public void Process(HistoryItem historyItem) {
            if (this.isDone) return;
            if (this.CheckArrived(historyItem) == false) return;
            this.Activate();
        }
        
        public abstract bool CheckArrived(HistoryItem historyItem);

    }
}
