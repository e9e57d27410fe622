/*
 * Defines a task whose progress counts up from gameplay events. Four optional condition objects
 * each check one kind of event and give a weight: building conversion, building capture, campaign
 * map completion and game end. SetIterationComplete adds that weight to currentCount until
 * needCount is reached. Server fields are copied in by SetServerInfo. ResetToDefault must run
 * before GetConditionByType, because it builds the list that method scans. Each accepted iteration
 * raises onIterationComplete, and the call that reaches needCount also pays the award callback and
 * raises onComplete; after that, IsCompleted makes further calls return early.
 */
namespace MW2.Database {
    using UnityEngine;
    using MW2.Gameplay;
    using System.Collections.Generic;
    using System;
    using MW2.Managers.Network;
    using MW2.Gameplay.Modules.Gameplay;
    using UnityEngine.UI.Windows.Types;
    using ME.Events;
    using UnityEngine.UI.Windows.Plugins.Localization;

    public class TaskInfo : DatabaseServerItemInfo<TaskInfo> {

        /// <summary>
        /// Common part of every condition: it counts only while enabled, and its default weight is
        /// 1 when enabled and 0 otherwise.
        /// </summary>
        public class ConditionBase {

            public bool enabled = false;

            public ConditionBase() {}

            public bool IsValid() {

                const bool conditions = true;
                // True exactly when enabled is true.
                return this.enabled == conditions;

            }

            /// <summary>
            /// ConditionGameEnd overrides this to scale the weight by player count; the other
            /// conditions keep 1 or 0.
            /// </summary>
            public virtual int GetWeight() {
                
                return this.IsValid() ? 1 : 0;
                
            }

        }

        [System.Serializable]
        public class ConditionConvertBuildings : ConditionBase {

            public PointInfo.Type fromType;
            public PointInfo.Type toType;
            /// <summary>
            /// A negative level means any level. PointInfo.Type.None plays the same role for types.
            /// </summary>
            public int fromLevel = -1;
            public int toLevel = -1;

            public ConditionConvertBuildings() {

            }

            /// <summary>
            /// A filter left at its wildcard is skipped. For example, fromType None with toLevel 2
            /// matches any source building converted into any level-2 building.
            /// </summary>
            public bool IsValid(Database.BuildingInfo fromBuildingInfo, Database.BuildingInfo toBuildingInfo) {

                if (this.IsValid() == false) return false;

                if (this.fromType != PointInfo.Type.None && this.fromType != fromBuildingInfo.parameters.type) return false;
                if (this.toType != PointInfo.Type.None && this.toType != toBuildingInfo.parameters.type) return false;

                if (this.fromLevel >= 0 && this.fromLevel != fromBuildingInfo.parameters.level) return false;
                if (this.toLevel >= 0 && this.toLevel != toBuildingInfo.parameters.level) return false;

                return true;

            }

        }

        [System.Serializable]
        public class ConditionCatchBuildings : ConditionBase {

            /// <summary>
            /// Wildcards work as in ConditionConvertBuildings: type None matches any type, and a
            /// negative level matches any level.
            /// </summary>
            public PointInfo.Type type;
            public int level = -1;

            public ConditionCatchBuildings() {

            }

            public bool IsValid(Database.BuildingInfo buildingInfo) {

                if (this.IsValid() == false) return false;

                if (this.type != PointInfo.Type.None && this.type != buildingInfo.parameters.type) return false;
                if (this.level >= 0 && this.level != buildingInfo.parameters.level) return false;

                return true;

            }

        }

        [System.Serializable]
        public class ConditionCampaignMapComplete : ConditionBase {

            [Header("Required")]
            public UnityEngine.UI.Windows.ResourceAuto groupResource;
            [Header("Optional (If not set - all maps in group must be completed)")]
            public MapBaseInfo mapInfo;
            public UnityEngine.UI.Windows.ResourceAuto mapInfoResource;
            public MW2.Managers.AIComplexity complexity;

            public ConditionCampaignMapComplete() {

            }

            public CampaignMapInfo group {
                get {

                    // Resolved from the resource on every access, so a missing group resource
                    // surfaces here, not at load time.
                    return this.groupResource.GetDirectRef<CampaignMapInfo>();

                }
            }

            /// <summary>
            /// With no map configured, a match needs a call with mapInfo null and the same group
            /// id, and complexity is not checked. A call for a specific map must match group id,
            /// map reference and complexity.
            /// </summary>
            public bool IsValid(int groupId, MapBaseInfo mapInfo, MW2.Managers.AIComplexity complexity) {

                if (this.IsValid() == false) return false;

                if (this.mapInfo == null && mapInfo == null) return this.group.groupId == groupId;
                // Easy works as "any complexity". For example, a condition set to a harder level
                // rejects a game played on any other level.
                if (this.complexity != MW2.Managers.AIComplexity.Easy && this.complexity != complexity) return false;
                return this.group.groupId == groupId && this.mapInfo == mapInfo;

            }

        }

        [System.Serializable]
        public class ConditionGameEnd : ConditionBase {

            /// <summary>
            /// Unset values do not filter: victory false accepts wins and losses, playersCount 0
            /// accepts any count, null heroes accept any hero, and gameTime 0 accepts any duration.
            /// </summary>
            public bool victory;
            public int playersCount;
            public HeroInfo myHero;
            public HeroInfo enemyHero;
            public long gameTime;

            public Item[] myStatItems;

            public ConditionGameEnd() {

            }

            /// <summary>
            /// Scales the base weight by the number of opponents. For example, enabled with
            /// playersCount 4 gives 1 * 3 = 3, playersCount 0 gives 1, and playersCount 1 gives 0.
            /// </summary>
            public override int GetWeight() {

                if (this.playersCount <= 0) return base.GetWeight();

                return base.GetWeight() * (this.playersCount - 1);

            }

            public int GetWeight(ServerApi.HistoryListTO.HistoryItem historyItem) {
                
                if (this.IsValid(historyItem) == false) return this.GetWeight();

                // With an enemy hero set, the weight is multiplied by the number of losers who
                // played that hero. For example, two such losers with playersCount 4 give 2 * 3 =
                // 6.
                if (this.enemyHero != null) {

                    var cnt = 0;
                    var losers = ServerApi.HistoryListUtils.GetLosers(historyItem);
                    for (int i = 0; i < losers.Count; ++i) {

                        if (losers[i].heroClientId == this.enemyHero.clientId) {

                            ++cnt;

                        }

                    }

                    return cnt * this.GetWeight();

                }

                return this.GetWeight();

            }

            /// <summary>
            /// Checks run in this order and the first failing one returns false: enabled, player
            /// count, victory, own hero, enemy hero among the losers, duration, then stat ranges.
            /// </summary>
            public bool IsValid(ServerApi.HistoryListTO.HistoryItem historyItem) {

                if (this.IsValid() == false) return false;
                
                if (this.playersCount > 0 && historyItem.players.Length != this.playersCount) return false;

                var me = ServerApi.HistoryListUtils.GetMe(historyItem);

                // Only a required victory is enforced; there is no option that requires a defeat.
                if (this.victory == true && me.win == false) return false;

                if (this.myHero != null && ServerApi.HistoryListUtils.GetMe(historyItem).heroClientId != this.myHero.clientId) return false;

                if (this.enemyHero != null) {

                    var found = false;
                    var losers = ServerApi.HistoryListUtils.GetLosers(historyItem);
                    for (int i = 0; i < losers.Count; ++i) {

                        if (losers[i].heroClientId == this.enemyHero.clientId) {

                            found = true;
                            break;

                        }

                    }

                    if (found == false) return false;

                }

                // A game is rejected when it lasted longer than gameTime, measured in the same
                // units as HistoryItem.GetTime.
                if (this.gameTime > 0L && historyItem.GetTime() > this.gameTime) return false;

                // Every stat range must hold for the local player found by GetMe.
                if (this.myStatItems.Length > 0) {

                    for (int i = 0; i < this.myStatItems.Length; ++i) {

                        if (this.myStatItems[i].IsValid(me) == false) return false;

                    }

                }

                return true;

            }

            [System.Serializable]
            public class Item {

                /// <summary>
                /// A single stat range check, inclusive at both ends. For example, min 3 and max 5
                /// accept 3, 4 and 5.
                /// </summary>
                public Gameplay.PlayerStatistic.Key key;
                public float minValue;
                public float maxValue;

                public Item() {

                }

                public bool IsValid(ServerApi.HistoryListTO.HistoryItem.Player player) {

                    var valueF = Gameplay.PlayerStatistic.Get(this.key, player.values);

                    if (valueF >= this.minValue && valueF <= this.maxValue) return true;

                    return false;

                }

            }

        }

        public class IterationCompleteEvent : SimpleEvent {

            public IterationCompleteEvent() {}

        }

        public class CompleteEvent : SimpleEvent {

            public CompleteEvent() {}

        }

        [Header("Conditions")]
        public ConditionConvertBuildings convertBuildings;
        public ConditionCatchBuildings catchBuildings;
        public ConditionCampaignMapComplete campaignComplete;
        public ConditionGameEnd gameEnd;

        /// <summary>
        /// Events exist only at runtime and are created with each instance, so listeners are never
        /// saved with the asset.
        /// </summary>
        [System.NonSerialized]
        public IterationCompleteEvent onIterationComplete = new IterationCompleteEvent();

        [System.NonSerialized]
        public CompleteEvent onComplete = new CompleteEvent();

        #region SERVER

        /// <summary>
        /// Values below are overwritten by SetServerInfo, not authored in the asset.
        /// </summary>
        [Header("Server Data")]

        [ReadOnly]
        public bool inOneSession;

        [ReadOnly]
        public bool isDaily;

        [ReadOnly]
        public bool isOnce;

        [ReadOnly]
        public int minExperience;

        [ReadOnly]
        public int awardGold;

        [ReadOnly]
        public int needCount;

        [ReadOnly]
        public int currentCount;

        [ReadOnly]
        public long finishTs;

        [ReadOnly]
        public int[] heroClientId;

        #endregion

        /// <summary>
        /// Null until ResetToDefault fills it. It holds the four conditions in fixed order.
        /// </summary>
        private List<ConditionBase> conditions;

        public TaskInfo() {
            
        }

        public override void ResetToDefault() {
            
            base.ResetToDefault();

            // Each entry has a distinct type, so a lookup with a concrete condition type finds at
            // most one entry. Asking for ConditionBase returns convertBuildings, because it is
            // first.
            this.conditions = new List<ConditionBase>() {
                this.convertBuildings,
                this.catchBuildings,
                this.campaignComplete,
                this.gameEnd,
            };

        }

        public string GetTitle() {

            return LocalizationSystem.Get(this.title);

        }

        public string GetBody() {

            return LocalizationSystem.Get(this.description);

        }

        public float GetProgress() {

            // The division is done in float, so 3 of 10 gives 0.3. needCount 0 gives Infinity, or
            // NaN when currentCount is also 0, instead of throwing.
            return this.currentCount / (float)this.needCount;

        }

        public long GetTime() {

            // Current UTC time in milliseconds since TimeSyncCore.Jan1st1970. The result turns
            // negative once finishTs has passed.
            var now = (long)(DateTime.UtcNow - TimeSyncCore.Jan1st1970).TotalMilliseconds;
            return this.finishTs - now;

        }

        public void StartSession() {

            // Only tasks that must be finished within one session lose their progress when a
            // session starts.
            if (this.inOneSession == true) {

                this.currentCount = 0;

            }

        }

        public void SetIterationComplete(int weight, Action<int> onComplete) {

            if (this.IsCompleted() == true) return;

            // The count may overshoot. For example, need 5, current 4 and weight 3 give 7. A
            // weight of 0 still raises the iteration event.
            this.currentCount += weight;

            this.onIterationComplete.Invoke();

            if (this.currentCount >= this.needCount) {
                
                // The callback receives the gold award and is invoked before the task's own
                // completion event.
                if (onComplete != null) onComplete.Invoke(this.awardGold);
                this.onComplete.Invoke();

            }

        }

        /// <summary>
        /// Returns the first condition of type T and adds its parameterless weight to the out
        /// value. When none matches, weight stays 0 and the result is null.
        /// </summary>
        public T GetConditionByType<T>(out int weight) where T : ConditionBase {
            
            weight = 0;
            for (int i = 0; i < this.conditions.Count; ++i) {

                if (this.conditions[i] is T) {
                    
                    weight += this.conditions[i].GetWeight();
                    return this.conditions[i] as T;
                    
                }

            }

            return null;

        }

        public void SetServerInfo(long dailyTaskDeadlineTs, ServerApi.ProfileResponseTO.TaskTO taskServerInfo) {

            this.inOneSession = taskServerInfo.inOneSession;
            this.isDaily = taskServerInfo.isDaily;
            this.isOnce = taskServerInfo.isOnce;
            this.awardGold = taskServerInfo.awardGold;
            this.needCount = taskServerInfo.needCount;
            this.currentCount = taskServerInfo.currentCount;
            this.minExperience = taskServerInfo.minExperience;
            // The deadline comes from the shared daily deadline argument, not from the task
            // transfer object.
            this.finishTs = dailyTaskDeadlineTs;
            this.heroClientId = taskServerInfo.heroClientIds;

        }

        public bool IsCompleted() {

            return this.currentCount >= this.needCount;

        }

    }

}
