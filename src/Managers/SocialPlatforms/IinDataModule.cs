/*
 * Holds a player's progress in four modules: campaign map completion with per-season chests,
 * completed award ids, achievement ids, and collected statistics with experience. Each module is
 * filled from a server transfer object by its constructor and answers read queries through an
 * interface. Where a module has an Extract method, that method turns it back into a transfer
 * object. Edits such as completing a map or award, removing a chest or resetting the campaign
 * raise a BinDataChanged callback on the active social platform's local profile. Campaign items
 * carry a waitForSync flag for offline completions, and CopyWaitForSync carries that flag over
 * from another container by map id.
 */
using MW2.ServerApi;
using MW2.Managers.SocialPlatforms;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using MW2.Menu.CampaignTab;

namespace MW2.Managers.SocialPlatforms
{
    /// <summary>
    /// Plain container whose setters are protected, so only derived types fill the modules. After
    /// the parameterless constructor all four stay null.
    /// </summary>
    [Serializable]
	public class BinData : IBinData
	{
        public BinData()
        {

        }

        public ICampaign campaign { get; protected set; }

        public IAwards awards { get; protected set; }

        public IAchievements achievements { get; protected set; }

        public ICollectedStatistics statistics { get; protected set; }

        /// <summary>
        /// Forwards to each module that is set, skipping null ones. Of the module classes defined
        /// here, only Campaign copies anything; the others have empty implementations.
        /// </summary>
        public void CopyWaitForSync(IBinData other)
        {
            if (campaign != null)
                campaign.CopyWaitForSync(other);

            if (awards != null)
                awards.CopyWaitForSync(other);

            if (achievements != null)
                achievements.CopyWaitForSync(other);

            if (statistics != null)
                statistics.CopyWaitForSync(other);
        }

        /// <summary>
        /// Common contract that lets the container forward the sync-flag copy to every module.
        /// </summary>
        public interface IBinDataModule
        {
            void CopyWaitForSync(IBinData other);
        }

        public interface ICampaign : IBinDataModule
        {
            Campaign.Item GetItem(Database.MapBaseInfo mapInfo);
            Campaign.Item GetItem(int mapId);
            List<Campaign.Item> GetCompleted();
            List<Campaign.Item> GetItemsForSync();

            float GetProgress();
            int GetStarsCurrentCount();
            int GetStarsMaxCount();
            int GetStarsCurrentCount(Database.CampaignMapInfo campaignGroup);
            int GetStarsMaxCount(Database.CampaignMapInfo campaignGroup);
            float GetProgress(Database.CampaignMapInfo campaignGroup);
            int GetStars(Database.MapBaseInfo mapInfo, AIComplexity complexity);
            bool IsCompleted(Database.CampaignMapInfo campaignGroup);
            bool IsCompleted(Database.MapBaseInfo mapInfo, AIComplexity complexity);
            AIComplexity GetMaxCompletedComplexity(Database.MapBaseInfo mapInfo);
            Campaign.Season GetSeason(int id);
        }

        public interface IAwards : IBinDataModule
        {
            bool IsCompleted(Database.AwardInfo awardInfo);
            List<int> GetCompleted();
        }

        /// <summary>
        /// Serializable holder of one earned achievement id, as read from and written back to the
        /// transfer object.
        /// </summary>
        [Serializable]
        public class AchievementItem
        {
            public int id;
        }

        public interface IAchievements : IBinDataModule
        {
            List<AchievementItem> GetItems();
        }

        public interface ICollectedStatistics : IBinDataModule
        {
            int GetExperience();
            List<float> GetValues();
        }

        /// <summary>
        /// Completion is stored as one Item per map holding the highest star count reached. A star
        /// count of N means that every complexity whose integer value is at most N counts as
        /// completed.
        /// </summary>
        [Serializable]
        public class Campaign : ICampaign
        {
            /// <summary>
            /// Null after the parameterless constructor, which is why GetSeason checks it before
            /// searching.
            /// </summary>
            public Season[] seasons;
            /// <summary>
            /// Starts as an empty list, so the parameterless and null-data constructors leave it
            /// empty rather than null.
            /// </summary>
            public List<Item> completed = new List<Item>();

            public Campaign()
            {

            }

            public Campaign(ClientDataTO.CampaignTO data)
            {
                // With null data there are no seasons and no completed items.
                if (data == null)
                {
                    seasons = new Season[0];
                    return;
                }

                seasons = new Season[data.seasons.Length];

                for (var i = 0; i < data.seasons.Length; i++)
                {
                    seasons[i] = new Season(data.seasons[i]);
                }

                completed = new List<Item>();

                // Each server item groups several maps under one star value, and each map id
                // becomes its own Item. For example, an item with mapIds [5, 6] and stars 2 yields
                // two Items, both with 2 stars and not waiting for sync.
                for (var i = 0; i < data.items.Length; i++)
                {
                    var itemData = data.items[i];
                    foreach (var mapId in itemData.mapIds)
                    {
                        completed.Add(new Item() { mapId = mapId, stars = itemData.stars, waitForSync = false });
                    }
                }
            }

            public Season GetSeason(int id)
            {
                if (seasons == null)
                    return null;

                return seasons.FirstOrDefault(x => x.id == id);
            }

            /// <summary>
            /// Returns the live list, so changes made by the caller affect this module directly.
            /// </summary>
            public List<Item> GetCompleted()
            {
                return completed;
            }

            public Item GetItem(Database.MapBaseInfo mapInfo)
            {
                return GetItem(mapInfo.mapId);
            }

            /// <summary>
            /// Linear search that returns the first item for the map, or null when the map has no
            /// stored completion.
            /// </summary>
            public Item GetItem(int mapId)
            {
                for (int i = 0; i < completed.Count; i++)
                {
                    var item = completed[i];
                    if (item.mapId == mapId)
                        return item;
                }
                return null;
            }

            /// <summary>
            /// Builds a new list, but the Item objects in it are the same instances held here.
            /// </summary>
            public List<Item> GetItemsForSync()
            {
                return completed.Where(x => x.waitForSync == true).ToList();
            }

            /// <summary>
            /// Averages the per-group ratios, so every group carries the same weight regardless of
            /// how many stars it holds. For example, groups at 1/4 and 3/3 give (0.25 + 1) / 2 =
            /// 0.625.
            /// </summary>
            public float GetProgress()
            {
                var groups = CampaignManager.GetCampaignMapInfoGroups();
                var progress = 0f;
                for (int i = 0; i < groups.Length; i++)
                {
                    progress += GetProgress(groups[i]);
                }

                return progress / groups.Length;
            }

            public int GetStarsCurrentCount()
            {
                var groups = CampaignManager.GetCampaignMapInfoGroups();
                var progress = 0;
                for (int i = 0; i < groups.Length; i++)
                {
                    progress += GetStarsCurrentCount(groups[i]);
                }

                return progress;
            }

            public int GetStarsMaxCount()
            {
                var groups = CampaignManager.GetCampaignMapInfoGroups();
                var progress = 0;
                for (int i = 0; i < groups.Length; i++)
                {
                    progress += GetStarsMaxCount(groups[i]);
                }

                return progress;
            }

            /// <summary>
            /// Each map contributes its maximum complexity as an integer, so a map whose
            /// aiMaxComplexity casts to 3 adds 3 possible stars.
            /// </summary>
            public int GetStarsMaxCount(Database.CampaignMapInfo campaignGroup)
            {
                var stars = 0;

                foreach (var mapInfo in campaignGroup.maps)
                {
                    var s = (int)mapInfo.aiMaxComplexity;
                    stars += s;
                }

                return stars;
            }

            /// <summary>
            /// Counts one star for each complexity from 1 up to the map's maximum that IsCompleted
            /// accepts. With a maximum of 3 and a stored star count of 2, levels 3, 2 and 1 are
            /// tested, and two stars are counted.
            /// </summary>
            public int GetStarsCurrentCount(Database.CampaignMapInfo campaignGroup)
            {
                var stars = 0;

                foreach (var mapInfo in campaignGroup.maps)
                {
                    for (var a = (int)mapInfo.aiMaxComplexity; a >= 0; a--)
                    {
                        var aiComplexity = (AIComplexity)a;
                        // Level 0 never counts as a star, so it is skipped even though the loop
                        // reaches it.
                        if (a == 0)
                            continue;

                        var isComplete = IsCompleted(mapInfo.map, aiComplexity);
                        if (isComplete)
                            stars++;
                    }
                }

                return stars;
            }

            public float GetProgress(Database.CampaignMapInfo campaignGroup)
            {
                var starsMax = GetStarsMaxCount(campaignGroup);
                // A group with no possible stars reports zero progress instead of dividing by
                // zero.
                if (starsMax == 0)
                    return 0;

                var starsCurrent = GetStarsCurrentCount(campaignGroup);

                return (float)starsCurrent / starsMax;
            }

            /// <summary>
            /// Records a map completion at the given complexity and returns whether it was
            /// recorded.
            /// </summary>
            public bool SetCompleted(int groupId, Database.MapBaseInfo mapInfo, AIComplexity complexity, bool offlineMode)
            {
                // Maps that belong to a map group are not stored directly. For them nothing is
                // recorded or raised, and false is returned.
                if (mapInfo.campaign.mapGroup != null)
                    return false;

                var stars = (int)complexity;

                var item = GetItem(mapInfo);
                if(item == null)
                {
                    item = new Item();
                    item.mapId = mapInfo.mapId;
                    item.stars = stars;
                    completed.Add(item);
                }
                // The sync flag follows the latest completion even when stars do not rise, so an
                // offline replay marks an already synced map as pending.
                item.waitForSync = offlineMode;
                // Stars only ever rise: with 2 stored, a completion at complexity 1 keeps 2.
                if (stars > item.stars)
                    item.stars = (int)stars;

                // Task progress and the change callback fire on every recorded completion,
                // including ones that add no stars.
                TasksManager.OnCampaignMapCompleted(groupId, mapInfo, complexity);
                SocialUtils.GetActive().GetLocalProfileForEdit().RaiseCallback(CallbackEventType.BinDataChanged, false);

                return true;
            }

            /// <summary>
            /// Returns how many stars a completion at this complexity would add on top of what is
            /// stored.
            /// </summary>
            public int GetStars(Database.MapBaseInfo mapInfo, AIComplexity complexity)
            {
                // Grouped maps are answered by recursing with the group's map info.
                if (mapInfo.campaign.mapGroup != null)
                    return GetStars(mapInfo.campaign.mapGroup, complexity);

                var c = (int)complexity;
                var starsCount = 0;
                var item = GetItem(mapInfo);
                if(item != null)
                {
                    // With complexity 3 and 1 stored star, this gives 2. At or below the stored
                    // count, it gives 0.
                    starsCount = c <= item.stars ? 0 : c - item.stars;
                }
                else
                {
                    starsCount = c;
                }

                return starsCount;
            }

            /// <summary>
            /// Sums GetStars at AIComplexity.Any over the points of the group's view, and gives 0
            /// when there is no view.
            /// </summary>
            public int GetSeasonStars(Database.CampaignMapInfo campaignGroup)
            {
                var mapComponent = campaignGroup.GetView();

                if (mapComponent == null)
                    return 0;

                var stars = 0;

                for (var i = 0; i < mapComponent.points.Length; i++)
                {
                    var pointComponent = mapComponent.points[i];
                    stars += GetStars(pointComponent.map, AIComplexity.Any);
                }

                return stars;
            }

            /// <summary>
            /// A group counts as completed when every non-tutorial point on its view is completed
            /// at AIComplexity.Any. A missing view gives false, and a view with no points gives
            /// true.
            /// </summary>
            public bool IsCompleted(Database.CampaignMapInfo campaignGroup)
            {
                var mapComponent = campaignGroup.GetView();
                if (mapComponent == null)
                    return false;

                for (var i = 0; i < mapComponent.points.Length; i++)
                {
                    var pointComponent = mapComponent.points[i];
                    var mapInfo = pointComponent.map;
                    var p = mapInfo.preferences;
                    if(p.tutorial)
                    {
                        continue;
                    }

                    if (!IsCompleted(mapInfo, AIComplexity.Any))
                        return false;
                }

                return true;
            }

            public int GetCompleteCount(Database.CampaignMapInfo campaignGroup, AIComplexity complexity)
            {
                var completeCount = 0;
                var mapComponent = campaignGroup.GetView();
                if(mapComponent == null)
                {
                    return completeCount;
                }
                for (var i = 0; i < mapComponent.points.Length; i++)
                {
                    // Points without a map are skipped rather than counted.
                    if (mapComponent.points[i].map == null)
                        continue;

                    if (!IsCompleted(mapComponent.points[i].map, complexity))
                        continue;

                    completeCount++;
                }

                return completeCount;
            }

            /// <summary>
            /// A map counts as completed when a stored item exists with at least as many stars as
            /// the complexity's integer value. Null map info or null campaign data gives false.
            /// </summary>
            public bool IsCompleted(Database.MapBaseInfo mapInfo, AIComplexity complexity = AIComplexity.Any)
            {
                if (mapInfo == null)
                    return false;

                if (mapInfo.campaign == null)
                    return false;

                // Grouped maps defer to the group's own completion.
                if (mapInfo.campaign.mapGroup != null)
                    return IsCompleted(mapInfo.campaign.mapGroup, complexity);

                var c = (int)complexity;
                var item = GetItem(mapInfo);

                return item != null && !((item.stars - c) < 0);
            }

            /// <summary>
            /// Reads the stored star count back as a complexity. Without an item, the result is
            /// AIComplexity.Any.
            /// </summary>
            public AIComplexity GetMaxCompletedComplexity(Database.MapBaseInfo mapInfo)
            {
                if (mapInfo.campaign.mapGroup != null)
                    return GetMaxCompletedComplexity(mapInfo.campaign.mapGroup);

                var item = GetItem(mapInfo);
                if (item != null)
                    return (AIComplexity)item.stars;

                return AIComplexity.Any;
            }

            /// <summary>
            /// Builds a dotted key from group, map and complexity byte. For example, group 4, map
            /// 12 and a complexity with byte value 2 give 4.12.2.
            /// </summary>
            private string GetKey(int groupId, int mapId, AIComplexity complexity)
            {
                return $"{groupId}.{mapId}.{(byte)complexity}";
            }

            /// <summary>
            /// Clears all completions and raises the change callback, unlike Awards.Reset, which
            /// raises nothing.
            /// </summary>
            public void Reset()
            {
                completed.Clear();
                SocialUtils.GetActive().GetLocalProfileForEdit().RaiseCallback(CallbackEventType.BinDataChanged, false);
            }

            /// <summary>
            /// For each local item, takes the sync flag from the other container's item with the
            /// same map id, and items the other side lacks keep their flag. The other container's
            /// campaign must be non-null whenever there are local items.
            /// </summary>
            void IBinDataModule.CopyWaitForSync(IBinData other)
            {
                for (int i = 0; i < completed.Count; i++)
                { 
                    var mapId = completed[i].mapId;
                    var otherItem = other.campaign.GetItem(mapId);
                    if (otherItem == null)
                        continue;

                    completed[i].waitForSync = otherItem.waitForSync;
                }
            }

            /// <summary>
            /// Season state from the server: its id, its star count and the chests it still holds.
            /// </summary>
            [Serializable]
            public class Season
            {
                public int id;
                public int stars;
                public Chest[] chests;

                /// <summary>
                /// The transfer object's chests array must be non-null, because its length is read
                /// directly.
                /// </summary>
                public Season(ClientDataTO.CampaignTO.SeasonTO data)
                {
                    id = data.id;
                    stars = data.stars;

                    chests = new Chest[data.chests.Length];
                    for (var i = 0; i < chests.Length; i++)
                    {
                        chests[i] = new Chest(data.chests[i]);
                    }
                }

                public bool HasChest(int id)
                {
                    return chests.Any(x => x.id == id);
                }

                /// <summary>
                /// Picks the held chest whose season definition from CampaignManager has the lowest
                /// starsMin. On ties the earlier chest wins, and with no chests the result is null.
                /// </summary>
                public Chest GetMinChest()
                {
                    var min = int.MaxValue;
                    var seasonData = CampaignManager.GetSeason(id);
                    Chest chest = null;
                    for (var i = 0; i < chests.Length; i++)
                    {
                        var currentChest = chests[i];
                        var data = seasonData.GetChest(currentChest.id);
                        if(data.starsMin < min)
                        {
                            min = data.starsMin;
                            chest = currentChest;
                        }
                    }
                    return chest;
                }

                public Chest[] GetChests()
                {
                    return chests;
                }

                /// <summary>
                /// Rebuilds the array without chests of that id, and raises the change callback
                /// even when none matched.
                /// </summary>
                public void RemoveChest(int id)
                {
                    var list = chests.ToList();
                    list.RemoveAll(x => x.id == id);
                    chests = list.ToArray();
                    SocialUtils.GetActive().GetLocalProfileForEdit().RaiseCallback(CallbackEventType.BinDataChanged, false);
                }

                [Serializable]
                public class Chest
                {
                    public int id;
                    public int clientId;

                    public Chest(ClientDataTO.CampaignTO.ChestTO data)
                    {
                        id = data.id;
                        clientId = data.clientId;
                    }

                    /// <summary>
                    /// Resolved through ChestsManager on every access, using clientId rather than
                    /// id.
                    /// </summary>
                    public Database.ChestInfo info => ChestsManager.GetItem(clientId);
                }
            }

            /// <summary>
            /// One completed map: its id, the highest star count reached, and whether that
            /// completion still awaits sync.
            /// </summary>
            [Serializable]
            public class Item
            {
                public int mapId;
                public int stars;
                public bool waitForSync;
            }
        }

        /// <summary>
        /// Completed award client ids. Each id is kept once, because SetCompleted checks before
        /// adding.
        /// </summary>
        [Serializable]
        public class Awards : IAwards
        {
            public List<int> completed = new List<int>();

            public Awards()
            {

            }

            public Awards(ClientDataTO.AwardsTO awards)
            {
                // With null data, the default empty list remains.
                if (awards == null)
                    return;

                completed = awards.ids.ToList();
            }

            public void Reset()
            {
                completed.Clear();
            }

            public List<int> GetCompleted()
            {
                return completed;
            }

            /// <summary>
            /// The change callback fires only when the id is new.
            /// </summary>
            public void SetCompleted(Database.AwardInfo awardInfo)
            {
                if (!completed.Contains(awardInfo.clientId))
                {
                    completed.Add(awardInfo.clientId);
                    SocialUtils.GetActive().GetLocalProfileForEdit().RaiseCallback(CallbackEventType.BinDataChanged, false);
                }
            }

            public bool IsCompleted(Database.AwardInfo awardInfo)
            {
                return completed.Contains(awardInfo.clientId);
            }

            /// <summary>
            /// These modules carry no sync flag, so there is nothing to copy.
            /// </summary>
            void IBinDataModule.CopyWaitForSync(IBinData other)
            {
            }
        }

        /// <summary>
        /// Player experience plus a list of statistic values; merging goes through
        /// Gameplay.PlayerStatistic.
        /// </summary>
        [Serializable]
        public class CollectedStatistics : ICollectedStatistics
        {
            public int experience;
            /// <summary>
            /// Defaults to one zero value per PlayerStatistic.Key enum member, so the indices line
            /// up with the keys.
            /// </summary>
            public List<float> statistics = new List<float>(new float[Enum.GetValues(typeof(Gameplay.PlayerStatistic.Key)).Length]);

            public CollectedStatistics()
            {

            }

            public CollectedStatistics(ClientDataTO.CollectedStatisticsTO stats)
            {
                if (stats != null)
                {
                    experience = stats.experience;

                    // Without a stats array, the zero-filled default remains while experience is
                    // still taken.
                    if (stats.stats != null)
                        statistics = stats.stats.ToList();
                }
            }

            /// <summary>
            /// Wraps this module and the incoming data in PlayerStatistic objects, merges the
            /// second into the first, and writes the result back through Set. Null input becomes a
            /// module with zero experience and zero values before merging.
            /// </summary>
            public void Merge(ClientDataTO.CollectedStatisticsTO stats)
            {
                var first = new Gameplay.PlayerStatistic(this);
                var second = new Gameplay.PlayerStatistic(new CollectedStatistics(stats));

                first.Merge(second);

                Set(first);
            }

            /// <summary>
            /// Copies the current values into a new transfer object; the stats array is a copy of
            /// the list.
            /// </summary>
            public ClientDataTO.CollectedStatisticsTO Extract()
            {
                var result = new ClientDataTO.CollectedStatisticsTO();
                result.experience = experience;
                result.stats = statistics.ToArray();

                return result;
            }

            public int GetExperience()
            {
                return experience;
            }

            public List<float> GetValues()
            {
                return statistics;
            }

            /// <summary>
            /// Replaces both fields with copies taken from the source.
            /// </summary>
            public void Set(Gameplay.PlayerStatistic source)
            {
                experience = source.experience;
                statistics = source.values.ToList();
            }

            void IBinDataModule.CopyWaitForSync(IBinData other)
            {
            }
        }

        [Serializable]
        public class Achievements : IAchievements
        {
            public List<AchievementItem> items = new List<AchievementItem>();

            public Achievements()
            {
            }

            public Achievements(ClientDataTO.AchievementsTO achievements)
            {
                if (achievements != null)
                {
                    // Each server entry becomes one item holding its achievementId, in server
                    // order.
                    items = achievements.achievements.Select(x => new AchievementItem() { id = x.achievementId }).ToList();
                }
            }

            /// <summary>
            /// Adds only ids not yet present and keeps the existing order. Because newly added
            /// items are checked too, an id repeated in the input is added once. The argument
            /// itself must be non-null; only its inner array may be null.
            /// </summary>
            public void Merge(ClientDataTO.AchievementsTO achievements)
            {
                if (achievements.achievements == null)
                    return;

                for (var i = 0; i < achievements.achievements.Length; i++)
                {
                    var achievement = achievements.achievements[i];

                    if (items.Any(x => x.id == achievement.achievementId))
                        continue;

                    items.Add(new AchievementItem() { id = achievement.achievementId });
                }
            }

            /// <summary>
            /// Converts the items back into transfer entries that carry just the id.
            /// </summary>
            public ClientDataTO.AchievementsTO Extract()
            {
                var result = new ClientDataTO.AchievementsTO();
                result.achievements = items.Select(x =>
                {
                    var p = new ClientDataTO.AchievementsTO.Achievement();
                    p.achievementId = x.id;

                    return p;
                }).ToArray();

                return result;
            }

            public List<AchievementItem> GetItems()
            {
                return items;
            }

            void IBinDataModule.CopyWaitForSync(IBinData other)
            {
            }
        }
    }
}

/// <summary>
/// Read-only view of the container, declared outside the namespace. BinData implements it, and
/// CopyWaitForSync takes it as the source.
/// </summary>
public interface IBinData
{
    BinData.ICampaign campaign { get; }

    BinData.IAwards awards { get; }

    BinData.IAchievements achievements { get; }

    BinData.ICollectedStatistics statistics { get; }

    void CopyWaitForSync(IBinData other);
}
