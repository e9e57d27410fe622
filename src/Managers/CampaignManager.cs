/*
 * Tracks the local player's campaign session and decides what in the campaign is unlocked. The
 * session state is the campaign group, the map, the difficulty, the hero, the victory callback and
 * the tutorial window sequence. Every static method works on the one instance reached through
 * BaseManager<CampaignManager>.instance, so values stored by StartMap or StartSkirmish are what
 * StartNextMap, GetNextMapInfo, GetTipText and the victory callbacks read later. InitializeLate
 * loads tips and the sorted campaign groups, and InitializeAfterAuth waits for server season data
 * before finishing. SetCompleted reports a win to the server and records it locally, marked for
 * resending if the request fails; TryToSendOfflineCache resends those records when offline mode
 * ends. Play shows a tutorial's windows one at a time, and CleanLastWindow hides the previous
 * window before the next one appears.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using MW2.Database;
using MW2.Database.Map;
using MW2.Gameplay;
using MW2.Gameplay.Modules;
using MW2.Gameplay.Modules.Mods;
using MW2.Managers.Multiplayer;
using MW2.Managers.SocialPlatforms;
using MW2.Menu.CampaignTab.Components.Map;
using MW2.ServerApi;
using MW2.UI;
using MW2.UI.BattlePreparing.Waiting;
using MW2.UI.GameplayTutorial;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Plugins.Analytics;
using UnityEngine.UI.Windows.Plugins.GameData;
using UnityEngine.UI.Windows.Plugins.Localization;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

namespace MW2.Managers
{
    public class CampaignManager : BaseManager<CampaignManager>
    {
        /// <summary>
        /// Stays null until InitializeAfterAuth's request answers; a failed request leaves an empty
        /// SeasonData, so GetSeason then returns null rather than failing on a null field.
        /// </summary>
        private SeasonData seasonData;
        /// <summary>
        /// Set by SetActive and Play, cleared by SetInactive unless inactiveSupressed is true;
        /// GetTipText and PlayStart do nothing while it is false.
        /// </summary>
        private bool isActive;
        private bool isSkirmishActive;
        /// <summary>
        /// Rebuilt, sorted by sortingOrder, on every test variant change; lookups by group id scan
        /// this array.
        /// </summary>
        private CampaignMapInfo[] campaignMaps;
        private TipInfo[] tipsInfo;
        /// <summary>
        /// Tutorial whose windows Play is stepping through; SetInactive resets it and sets it back
        /// to null once the last window is hidden.
        /// </summary>
        private MapTutorialModule currentTutorial;
        /// <summary>
        /// Window shown most recently by Play; CleanLastWindow hides it and sets it to null before
        /// anything else is shown.
        /// </summary>
        private TutorialScreenBase lastWindow;
        private bool showUITutorial;
        private CampaignMapInfo campaignMapInfo;
        private MapBaseInfo mapInfo;
        /// <summary>
        /// Unlike mapInfo, SetInactive never clears this, so it still names the last started map
        /// after the session ends.
        /// </summary>
        private MapBaseInfo lastMapInfo;
        private AIComplexity complexity;
        /// <summary>
        /// Filled from StartMap's maxComplexity argument; StartSkirmish does not change it.
        /// </summary>
        private AIComplexity complexityMax;
        private int heroId;
        private int heroLevel;
        /// <summary>
        /// Kept so StartNextMap and the parameterless StartMap pass the same callback to the next
        /// match; SetInactive clears it unless inactiveSupressed is set.
        /// </summary>
        private Action onVictory;
        /// <summary>
        /// When true, SetInactive keeps isActive, currentWindowIndex, mapInfo and onVictory, but it
        /// still hides the tutorial window and drops the tutorial.
        /// </summary>
        private bool inactiveSupressed;
        /// <summary>
        /// Starts true; while false, Play returns without showing anything.
        /// </summary>
        private bool isTutorialActive = true;
        /// <summary>
        /// A value of -1 means no window of the current sequence has been shown. Play increments it
        /// before showing a window, so the first window shown is index 0.
        /// </summary>
        private int currentWindowIndex = -1;

        #region Implementation of IDataStorage_Incremental - Abstracts and Overriden

        /// <summary>
        /// Runs in this order: load tips, reset the window index, subscribe to offline mode and
        /// test variant events, then call OnTestVariantChanged directly so campaignMaps is filled
        /// now and not only on the first change event.
        /// </summary>
        public override IEnumerator InitializeLate(Action callback)
        {
            tipsInfo = global::MW2.Database.Managers.DatabaseManager.GetFiltered<TipInfo>();

            this.currentWindowIndex = -1;

            // Returning online triggers an upload of locally stored campaign results.
            OfflineManager.onModeChanged += this.OnOfflineModeChanged;

            var socialInterface = SocialUtils.GetActive();
            var profile = socialInterface.GetLocalProfile();

            profile.AddCallback(CallbackEventType.TestVariantChanged, this.OnTestVariantChanged);
            this.OnTestVariantChanged(profile);
            yield return base.InitializeLate(callback);
        }

        /// <summary>
        /// Polls each frame until the season data callback has run. InitializeAfterAuth then
        /// recomputes the tutorial UI preference, and only after that hands control to the base
        /// class with the callback.
        /// </summary>
        public override IEnumerator InitializeAfterAuth(Action callback)
        {
            var singleMapLoaded = false;    
            MW2.Managers.NetworkManager.GetCampaignSeasonData(response =>
            {
                if (response.WithError() == false)
                {
                    this.seasonData = new SeasonData(response.data);
                }
                else
                {
                    this.seasonData = new SeasonData();
                }
                singleMapLoaded = true;
            });
                
            // Yielding null waits one frame per pass; the flag is set inside the network callback
            // on both success and error.
            while (singleMapLoaded == false)
            {
                yield return null;
            }

            // The preference is recomputed only while it is not already 1. For example, on a fresh
            // install the key is missing and reads as 0, so the check runs; if neither listed map
            // is completed, the value becomes 1 and later runs skip this block.
            if (IsTutorialCanBeShow() == false)
            {
                // Depends on campaignMaps already being filled by InitializeLate. IsCompleted with
                // three arguments looks only at the map and the difficulty, so the group argument
                // does not affect the result.
                var campaignMapInfo1 = GetCampaignMapInfoById(1);
                var complete = IsCompleted(campaignMapInfo1, BaseManager<MapsManager>.instance.GetMap(66668), AIComplexity.Any);
                if (complete == false)
                {
                        complete = IsCompleted(campaignMapInfo1, BaseManager<MapsManager>.instance.GetMap(66661), AIComplexity.Any);
                }

                PlayerPrefs.SetInt("MW2.Tutorial.ShowUI", complete ? 0 : 1); // if player complete one of 66661 or 66668 no need to show tutorial screens
            }
            yield return base.InitializeAfterAuth(callback);
        }
        #endregion
        /// <summary>
        /// A missing key reads as 0, so the tutorial UI counts as not showable until
        /// InitializeAfterAuth stores 1.
        /// </summary>
        public static bool IsTutorialCanBeShow()
        {
            return (PlayerPrefs.GetInt("MW2.Tutorial.ShowUI", 0) == 1);
        }
       
        /// <summary>
        /// Ignores the profile it is given and reloads every CampaignMapInfo from the database.
        /// OrderBy is a stable sort, so groups with equal sortingOrder keep their database order.
        /// </summary>
        private void OnTestVariantChanged(IProfile profile)
        {
            // Sort
            var filtered = global::MW2.Database.Managers.DatabaseManager.GetFiltered<CampaignMapInfo>();
            var ordered = filtered.OrderBy(x => x.sortingOrder);
            this.campaignMaps = ordered.ToArray();
        }

        /// <summary>
        /// Only the switch back to online mode triggers a sync; going offline does nothing here.
        /// </summary>
        private void OnOfflineModeChanged(bool offlineMode)
        {
            if (offlineMode == false)
            {
                TryToSendOfflineCache();
            }
        }
        // ===========================================================
        // Season Methods
        // ===========================================================
        public static SeasonData.Season.Chest GetSeasonChest(int seasonId, int chestId)
        {
            var season = BaseManager<CampaignManager>.instance.seasonData.GetSeason(seasonId);
            return season.GetChest(chestId);
        }

        public static SeasonData.Season GetSeason(int id)
        {
            return BaseManager<CampaignManager>.instance.seasonData.GetSeason(id);
        }

        /// <summary>
        /// Makes two passes over allHeroes. The first pass collects, into locked, each hero that
        /// matches no entry of availableHeroes by AssetsInstanceMap.IsInstance. The returned array
        /// then holds every hero in allHeroes, locked ones included, each built with the flag true.
        /// For example, with allHeroes A, B, C and only A available, locked is [B, C] and the
        /// result is [A, B, C].
        /// </summary>
        public static HeroesManager.HeroItem[] GetHeroes(MapBaseInfo mapInfo, out HeroesManager.HeroItem[] locked)
        {
            var heroes = new List<HeroesManager.HeroItem>();               // All heroes
            var heroesLocked = new List<HeroesManager.HeroItem>();       // Locked heroes

            var available = mapInfo.campaign.allHeroes;
            for (var i = 0; i < available.Length; i++)
            {
                var heroInfo = available[i];
                var isAvailable = mapInfo.campaign.availableHeroes.Any(x => AssetsInstanceMap.IsInstance(x, heroInfo));
                if (isAvailable == false)
                {
                    heroesLocked.Add(new HeroesManager.HeroItem(heroInfo, true));
                }
            }

            foreach (var heroInfo in mapInfo.campaign.allHeroes)
            {
                heroes.Add(new HeroesManager.HeroItem(heroInfo, true));
            }

            locked = heroesLocked.ToArray();

            return heroes.ToArray();
        }

        #region Internal

        /// <summary>
        /// Client-side copy of the server's season transfer object; the parameterless constructor
        /// gives the empty data used when the request fails.
        /// </summary>
        [Serializable]
        public class SeasonData
        {
            public SeasonData.Season[] items;

            public SeasonData()
            {
                items = new Season[0];
            }

            public SeasonData(CampaignSeasonDataTO data)
            {
                this.items = new Season[data.seasons.Length];
                for (var i = 0; i < this.items.Length; i++)
                {
                    this.items[i] = new Season(data.seasons[i]);
                }
            }

            public SeasonData.Season GetSeason(int id)
            {
                // Returns null when no season has the id.
                return this.items.FirstOrDefault(x => x.id == id);
            }
            [Serializable]
            public class Season
            {
                public int id;
                public int stars;
                public SeasonData.Season.Chest[] chests;

                /// <summary>
                /// Gives chests back-to-back star ranges in the order the server lists them: each
                /// chest's starsMin is the previous chest's starsMax, and the first starts at 0.
                /// For example, chest stars 10, 25, 40 give the ranges (0,10], (10,25] and (25,40].
                /// </summary>
                public Season(CampaignSeasonDataTO.SeasonTO data)
                {
                    this.id = data.id;
                    this.stars = data.stars;

                    var previousStars = 0;
                    this.chests = new SeasonData.Season.Chest[data.chests.Length];
                    for (var i = 0; i < this.chests.Length; i++)
                    {
                        this.chests[i] = new SeasonData.Season.Chest(previousStars, data.chests[i]);
                        previousStars = this.chests[i].starsMax;
                    }
                }

                public SeasonData.Season.Chest GetChest(int id)
                {
                    return this.chests.FirstOrDefault(x => x.id == id);
                }

                /// <summary>
                /// The lower bound is exclusive and the upper inclusive. With the ranges 0–10,
                /// 10–25 and 25–40, stars 10 picks the first chest, 11 the second, and 0 or 41 give
                /// null.
                /// </summary>
                public SeasonData.Season.Chest GetChestByStars(int stars)
                {
                    return this.chests.FirstOrDefault(x => stars > x.starsMin && stars <= x.starsMax);
                }

                [Serializable]
                public class Chest
                {
                    public int id;
                    public int clientId;
                    public int starsMin;
                    public int starsMax;

                    public ChestInfo info;
                    /// <summary>
                    /// clientId is assigned before the database lookup because the lookup's
                    /// predicate reads this.clientId.
                    /// </summary>
                    public Chest(int previousStars, CampaignSeasonDataTO.ChestTO data)
                    {
                        this.id = data.id;
                        this.clientId = data.clientId;

                        this.starsMax = data.stars;
                        this.starsMin = previousStars;

                        this.info = global::MW2.Database.Managers.DatabaseManager.GetFilteredFirst<ChestInfo>(x => x.clientId == this.clientId);
                    }
                }
            }
        }

        /// <summary>
        /// Hands out the manager's own sorted array, not a copy, so callers see the same instances
        /// the manager uses.
        /// </summary>
        public static CampaignMapInfo[] GetCampaignMapInfoGroups()
        {
            return BaseManager<CampaignManager>.instance.campaignMaps;
        }

        /// <summary>
        /// Matches on groupId, not on position in the sorted array; returns null when no group has
        /// that id.
        /// </summary>
        public static CampaignMapInfo GetCampaignMapInfoById(int id)
        {
            return BaseManager<CampaignManager>.instance.campaignMaps.FirstOrDefault(x => x.groupId == id);
        }

        public static float GetCampaignMapProgress(CampaignMapInfo campaignGroup)
        {
            return SocialUtils.GetActive().GetLocalProfile().binData.campaign.GetProgress(campaignGroup);
        }

        public static CampaignMapInfo GetMapGroupInfo()
        {
            return BaseManager<CampaignManager>.instance.campaignMapInfo;
        }

        public static MapBaseInfo GetMapInfo()
        {
            return BaseManager<CampaignManager>.instance.mapInfo;
        }

        public static MapBaseInfo GetLastMapInfo()
        {
            return BaseManager<CampaignManager>.instance.lastMapInfo;
        }

        /// <summary>
        /// Returns null both when the group has no next map and when the next map is still locked,
        /// so null alone does not say which. complexityMax is always set by the group's lookup,
        /// even when the map is then withheld.
        /// </summary>
        public static MapBaseInfo GetNextMapInfo(out AIComplexity complexityMax)
        {
            var nextMap = BaseManager<CampaignManager>.instance.campaignMapInfo.GetNextMapInfo(
                BaseManager<CampaignManager>.instance.mapInfo, out complexityMax);
            if (IsOpened(BaseManager<CampaignManager>.instance.campaignMapInfo, nextMap) == false)
            {
                return null;
            }

            return nextMap;
        }

        /// <summary>
        /// A missing next map counts as opened (true), unlike GetNextMapInfo, which returns null
        /// for it.
        /// </summary>
        public static bool IsNextOpened()
        {
            var nextMap = BaseManager<CampaignManager>.instance.campaignMapInfo.GetNextMapInfo(BaseManager<CampaignManager>.instance.mapInfo);
            if (nextMap == null)
            {
                return true;
            }

            return IsOpened(BaseManager<CampaignManager>.instance.campaignMapInfo, nextMap);
        }

        /// <summary>
        /// Ignores lock state; only reports whether the group defines a map after the current one.
        /// </summary>
        public static bool HasNextMap()
        {
            var nextMap = BaseManager<CampaignManager>.instance.campaignMapInfo.GetNextMapInfo(BaseManager<CampaignManager>.instance.mapInfo);
            if (nextMap != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// While the campaign is active, picks the first tip after shuffling those that match the
        /// current map. If none match, it tries again with ConstainsMap's second argument set to
        /// true. When inactive or when nothing matches, it returns a default LocalizationKey.
        /// </summary>
        public static LocalizationKey GetTipText()
        {
            if (IsActive() == true)
            {
                var mapInfo = GetMapInfo();
                var tips = BaseManager<CampaignManager>.instance.tipsInfo;
                var t = tips.Where( x => x.ConstainsMap(mapInfo) == true).Shuffle().FirstOrDefault();
                if (t == null) t = tips.Where(x => x.ConstainsMap(mapInfo, true) == true).Shuffle().FirstOrDefault();
                if (t != null)
                {
                    return t.GetText();
                }
            }

            return new LocalizationKey();
        }

        public static AIComplexity GetLastComplexity()
        {
            return BaseManager<CampaignManager>.instance.complexity;
        }

        public static AIComplexity GetLastMaxComplexity()
        {
            return BaseManager<CampaignManager>.instance.complexityMax;
        }

        public static void SuppressInactive(bool state)
        {
            BaseManager<CampaignManager>.instance.inactiveSupressed = state;
        }

        public static void SetSkirmishActive()
        {
            BaseManager<CampaignManager>.instance.isSkirmishActive = true;
        }

        /// <summary>
        /// Clears the flag and then runs the callback at once; StartSkirmish relies on that to run
        /// its setup right away.
        /// </summary>
        public static void SetSkirmishInactive(Action callback)
        {
            BaseManager<CampaignManager>.instance.isSkirmishActive = false;
            if (callback != null)
            {
                callback();
            }
        }

        public static bool IsSkirmishActive()
        {
            return BaseManager<CampaignManager>.instance.isSkirmishActive;
        }

        /// <summary>
        /// Leaves any multiplayer session first; the custom room is destroyed only after the
        /// disconnect completes. The current tutorial is reset so its windows start over.
        /// </summary>
        public static void SetActive()
        {
            MultiplayerManager.Disconnect(() => CustomGameManager.DestroyCurrentRoom(null));

            BaseManager<CampaignManager>.instance.isActive = true;
            if (BaseManager<CampaignManager>.instance.currentTutorial != null)
            {
                BaseManager<CampaignManager>.instance.currentTutorial.Reset();
            }
         
        }

        /// <summary>
        /// State is cleared at once, but window cleanup may wait for the last tutorial window's
        /// hide to finish, so onComplete can run later. The skirmish flag is cleared right away,
        /// before onComplete in that deferred case. StartMap passes its saveMap here as resetMap,
        /// so with saveMap false the stored mapInfo survives.
        /// </summary>
        public static void SetInactive(Action onComplete, bool resetMap = true)
        {
            if (BaseManager<CampaignManager>.instance.inactiveSupressed == false)
            {
                BaseManager<CampaignManager>.instance.isActive = false;
                BaseManager<CampaignManager>.instance.currentWindowIndex = -1;
                
                if (resetMap == true)
                {
                    BaseManager<CampaignManager>.instance.mapInfo = null;
                }

                BaseManager<CampaignManager>.instance.onVictory = null;
            }

            CleanLastWindow(() =>
            {
                if (BaseManager<CampaignManager>.instance.currentTutorial != null)
                {
                    BaseManager<CampaignManager>.instance.currentTutorial.Reset();
                }

                BaseManager<CampaignManager>.instance.currentTutorial = null;
                if (onComplete != null)
                {
                    onComplete();
                }
            });

            SetSkirmishInactive(null);
        }

        public static bool IsActive()
        {
            return BaseManager<CampaignManager>.instance.isActive;
        }

        public static void SetTutorialActive()
        {
            BaseManager<CampaignManager>.instance.isTutorialActive = true;
        }

        public static void SetTutorialInactive()
        {
            BaseManager<CampaignManager>.instance.isTutorialActive = false;
        }

        public static bool IsTutorialActive()
        {
            return BaseManager<CampaignManager>.instance.isTutorialActive;
        }
/// <summary>
/// The group's start point is always open. Otherwise, a point with needToCompleteAllPrevious
/// requires every previous point to be completed, and any other point needs just one. For example,
/// with three previous points of which two are completed, the result is false with the flag and
/// true without it. A non-start point with no previous points is never open.
/// </summary>
public static bool IsOpened(CampaignMapInfo campaignMapInfo, PointComponent pointComponent)
        {
            if (campaignMapInfo.GetView().startPoint.map == pointComponent.map)
            {
                return true;
            }

            var previous = pointComponent.prev;
            var count = 0;
            foreach (var pc in previous)
            {
                var isCompleted = pc.IsCompleted(campaignMapInfo);
                if (pointComponent.needToCompleteAllPrevious == true)
                {
                    if (isCompleted == true)
                    {
                        count += 1;
                        if (count == previous.Length)
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    if (isCompleted == true)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// A null or disabled group is closed. Otherwise the group's profile flag opens it; failing
        /// that, it needs a store product for its group id that is both partiallyFree and enabled.
        /// </summary>
        public static bool IsOpened(CampaignMapInfo campaignMapInfo)
        {
            if (campaignMapInfo == null)
            {
                return false;
            }

            if (campaignMapInfo.enabled == false)
            {
                return false;
            }

            var profile = SocialUtils.GetActive().GetLocalProfile();
            if (profile.HasFlag(campaignMapInfo.profileFlag) == true)
            {
                return true;
            }

            var request = PurchasesManager.GetProductByCampaignGroupId(campaignMapInfo.groupId);
            if (request == null)
            {
                return false;
            }

            return request.partiallyFree == true && request.enabled == true;
        }

        public static bool IsOpened(CampaignMapInfo campaignMapInfo, MapBaseInfo mapInfo)
        {
            bool isLockByMultiplayer;
            return IsOpened(campaignMapInfo, mapInfo, out isLockByMultiplayer);
        }

        /// <summary>
        /// Checks run in a fixed order, and each can end the decision. A map already completed at
        /// any difficulty is open regardless of other locks. Next, a rating lock sets
        /// isLockByMultiplayer. A met rating lock on a configured mission forces the map open, and
        /// so does the group's profile flag. Last, with a store product present, maps with id 66660
        /// or above are open and the rest follow IsProductLock.
        /// </summary>
        public static bool IsOpened(CampaignMapInfo campaignMapInfo, MapBaseInfo mapInfo, out bool isLockByMultiplayer)
        {
            isLockByMultiplayer = false;

            if (campaignMapInfo == null)
            {
                return false;
            }

            if (SocialUtils.GetActive().GetLocalProfileForEdit().binData.campaign.IsCompleted(mapInfo, AIComplexity.Any) == true)
            {
                return true;
            }

            var isLockByOtherMap = IsLockedByOtherMap(campaignMapInfo, mapInfo);

            if (isLockByOtherMap == true)
            {
                return false;
            }

            int needRating;
            bool oneOfProduct;
            var lockByMultiplayer = IsOpenedByMultiplayer(campaignMapInfo, mapInfo, out needRating, out oneOfProduct) == false;

            if (lockByMultiplayer == true)
            {
                isLockByMultiplayer = true;
                return false;
            }

            // oneOfProduct is true only when the map appears in the rating-lock config and the
            // player's rating meets it.
            var forceUnLock = oneOfProduct;
            if (forceUnLock == true)
            {
                return true;
            }

            var profile = SocialUtils.GetActive().GetLocalProfile();
            if (profile.HasFlag(campaignMapInfo.profileFlag) == true)
            {
                return true;
            }

            var request = PurchasesManager.GetProductByCampaignGroupId(campaignMapInfo.groupId);
            {
                if (request == null)
                {
                    return false;
                }

				// For example, for a product with missionId 5 and no missionIds list, map 4 is
				// open and maps 5 and 7 are locked.
				return (mapInfo.mapId >= 66660 || IsProductLock(request, mapInfo.mapId) == false);
            }
        }

        /// <summary>
        /// A missionIds list, when present, takes precedence: only the listed ids are locked.
        /// Without it, every id at or above missionId is locked; for example, with missionId 5, ids
        /// 5 and 6 are locked and 4 is not.
        /// </summary>
        public static bool IsProductLock(ProductCampaignTO product, int mapId)
        {
            if (product.missionIds != null)
            {
                for (var i = 0; i < product.missionIds.Length; i++)
                {
                    if (product.missionIds[i] == mapId)
                    {
                        return true;
                    }
                }
                return false;
            }
            return product.missionId <= mapId;
        }

        /// <summary>
        /// Opened only when the point has a skirmish and that skirmish is completed for this group.
        /// </summary>
        public static bool IsOpenedBySkirmish(CampaignMapInfo campaignMapInfo, PointComponent point)
        {
            if (point.skirmish != null)
            {
                if (point.skirmish.IsCompleted(campaignMapInfo))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Walks rating-lock groups 1..Count in the game data. For each group it prefers the key
        /// tied to the player's test variant and falls back to the variant-free key only when the
        /// variant key is absent. The first group whose mission id equals the map id decides. For
        /// example, with a required rating of 1200 and a player at 1000, the result is false and
        /// needRating is 1200. Maps named by no group return true with missionExists false.
        /// </summary>
        public static bool IsOpenedByMultiplayer(CampaignMapInfo campaignMapInfo, MapBaseInfo mapInfo, out int needRating, out bool missionExists)
        {
            needRating = 0;
            missionExists = false;

            if (campaignMapInfo == null)
            {
                return false;
            }

            var profile = SocialUtils.GetActive().GetLocalProfile();

            // The profile flag and an earlier completion both open the map before any rating
            // check; missionExists stays false for them.
            if (profile.HasFlag(campaignMapInfo.profileFlag) == true)
            {
                return true;
            }

            if (SocialUtils.GetActive().GetLocalProfileForEdit().binData.campaign.IsCompleted(mapInfo, AIComplexity.Any) == true)
            {
                return true;
            }

            var playerRating = profile.leagueRating;

            // The variant is lowercased because it becomes part of the game data key, for example
            // "CampaignRateLock|Group1.b|MissionId" for variant b.
            var testVariant = profile.testVariant.ToString().ToLower();

            var maxCount = (int)GameDataSystem.Get("CampaignRateLock|Count");
            for (var i = 0; i < maxCount; i++)
            {
                var index = (i + 1);
                var missionIdKey = string.Format("CampaignRateLock|Group{0}.{1}|MissionId", index, testVariant);
                if (GameDataSystem.HasKey(missionIdKey) == true)
                {
                    var missionId = GameDataSystem.Get(missionIdKey);
                    if (missionId == mapInfo.mapId)
                    {
                        var ratingKey = string.Format("CampaignRateLock|Group{0}.{1}|Rating", index, testVariant);
                        var rating = (int)GameDataSystem.Get(ratingKey);
                        if (playerRating >= rating)
                        {
                            missionExists = true;
                            return true;
                        }

                        needRating = rating;
                        return false;
                    }
                }
                else
                {
                    var missionIdKeyWithoutVariant = string.Format("CampaignRateLock|Group{0}|MissionId", index);
                    if (GameDataSystem.HasKey(missionIdKeyWithoutVariant) == true)
                    {
                        var missionId = GameDataSystem.Get(missionIdKeyWithoutVariant);
                        if (missionId == mapInfo.mapId)
                        {
                            var ratingKey = string.Format("CampaignRateLock|Group{0}|Rating", index);
                            var rating = (int)GameDataSystem.Get(ratingKey);
                            if (playerRating >= rating)
                            {
                                missionExists = true;
                                return true;
                            }

                            needRating = rating;
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        public static bool IsLockedByOtherMap(CampaignMapInfo campaignMapInfo, MapBaseInfo mapInfo)
        {
            return false;
        }

        /// <summary>
        /// Sends every locally stored campaign result marked for sync. The callback runs in every
        /// path: after the server answers, or at once when nothing is pending.
        /// </summary>
        public static void TryToSendOfflineCache(Action callback = null)
        {
            var campaignItems = SocialUtils.GetActive().GetLocalProfile().binData.campaign.GetItemsForSync();
            if (campaignItems.Count > 0)
            {
                NetworkManager.SetCampaignProgress(campaignItems, result =>
                {
                    if (result.WithError() == false)
                    {
                        // On success the server's gold and gem totals replace the local ones, and
                        // waitForSync is cleared on each sent item before the data is saved.
                        SocialUtils.GetActive().GetLocalProfileForEdit().SetResources(result.data.gold, result.data.gems);
                        for (var i = 0; i < campaignItems.Count; i++)
                        {
                            var campaignItem = campaignItems[i];
                            campaignItem.waitForSync = false;
                        }

                        SocialUtils.GetActive().GetLocalProfileForEdit().SaveBinData();
                    }
                    else
                    {
                        // On failure each item's stars are added as gold, and waitForSync is left
                        // as it was.
                        for (var i = 0; i < campaignItems.Count; i++)
                        {
                            var campaignItem = campaignItems[i];
                            SocialUtils.GetActive().GetLocalProfileForEdit().AddResources(new CostResources {gold = campaignItem.stars});
                        }
                    }

                    if (callback != null)
                    {
                        callback();
                    }
                });
            }
            else
            {
                if (callback != null)
                {
                    callback();
                }
            }
        }

        /// <summary>
        /// Reports the win to the server first. On success the completion is recorded with the
        /// pending flag false; on failure the map's stars for this difficulty are read and added as
        /// gold before it is recorded with the pending flag true, for TryToSendOfflineCache. Bin
        /// data is saved only when the local SetCompleted returns true. onComplete receives whether
        /// the server accepted the result.
        /// </summary>
        public static void SetCompleted(CampaignMapInfo campaignMapInfo, MapBaseInfo mapInfo, AIComplexity complexity, Action<bool> onComplete)
        {
            NetworkManager.SetCampaignProgress(mapInfo.mapId, (int)complexity, result =>
            {
                if (result.WithError() == false)
                {
                    if (SocialUtils.GetActive().GetLocalProfileForEdit().binData.campaign.SetCompleted(campaignMapInfo.groupId, mapInfo, complexity, false) == true)
                    {
                        SocialUtils.GetActive().GetLocalProfileForEdit().SaveBinData();
                    }
                    onComplete(true);
                }
                else
                {
                    var stars = SocialUtils.GetActive().GetLocalProfile().binData.campaign.GetStars(mapInfo, complexity);
                    SocialUtils.GetActive().GetLocalProfileForEdit().AddResources(new CostResources {gold = stars});
                    if (SocialUtils.GetActive().GetLocalProfileForEdit().binData.campaign.SetCompleted(campaignMapInfo.groupId, mapInfo, complexity, true) == true)
                    {
                        SocialUtils.GetActive().GetLocalProfileForEdit().SaveBinData();
                    }
                    onComplete(false);
                }
            });
        }

        /// <summary>
        /// Completion of the whole group is decided by the profile's campaign data.
        /// </summary>
        public static bool IsCompleted(CampaignMapInfo campaignMapInfo)
        {
            return SocialUtils.GetActive().GetLocalProfile().binData.campaign.IsCompleted(campaignMapInfo);
        }

        /// <summary>
        /// Only mapInfo and complexity are used; AIComplexity.Any asks for completion at any
        /// difficulty.
        /// </summary>
        public static bool IsCompleted(CampaignMapInfo campaignMapInfo, MapBaseInfo mapInfo, AIComplexity complexity = AIComplexity.Any)
        {
            return SocialUtils.GetActive().GetLocalProfile().binData.campaign.IsCompleted(mapInfo, complexity);
        }

        /// <summary>
        /// The group argument is not used; the answer comes from the profile's data for mapInfo
        /// alone.
        /// </summary>
        public static AIComplexity GetMaxCompletedComplexity(CampaignMapInfo campaignMapInfo, MapBaseInfo mapInfo)
        {
            return SocialUtils.GetActive().GetLocalProfile().binData.campaign.GetMaxCompletedComplexity(mapInfo);
        }

        /// <summary>
        /// heroId and heroLevel are stored only by StartMap, so after a skirmish this still names
        /// the hero of the last campaign map.
        /// </summary>
        public static HeroInfo GetLastCampaignHeroInfo()
        {
            return MW2.Managers.HeroesManager.GetInfo(BaseManager<CampaignManager>.instance.heroId, BaseManager<CampaignManager>.instance.heroLevel);
        }

        public static CampaignMapInfo GetLastCampaignMapInfo()
        {
            return BaseManager<CampaignManager>.instance.campaignMapInfo;
        }

        /// <summary>
        /// In offline mode it shows the no-internet notice and returns. Otherwise it stores the
        /// group, map, difficulty and victory callback, but not the hero or complexityMax. It then
        /// builds a local FFA Conquest match with the profile's current hero, the point's AI hero
        /// and bots flagged campaignSkirmishOnly.
        /// </summary>
        public static void StartSkirmish(CampaignMapInfo campaignMapInfo, PointSkirmishComponent point, Action onVictory = null)
        {
            if (OfflineManager.IsOfflineMode() == true)
            {
                BaseManager<OfflineManager>.instance.ShowNoInternet(1.0f);
                return;
            }
            SetSkirmishInactive(() =>
            {
                SetSkirmishActive();

                // Analytics and completion use point.map, while the match itself loads
                // point.GetMapId(campaignMapInfo); the two ids are taken separately.
                var skirmishMapId = point.map.mapId;
                var mapInfo = point.map;

                var profile = SocialUtils.GetActive().GetLocalProfile();
				var heroItem = profile.GetHeroItem();
				var heroId = heroItem.info.clientId;
                var heroLevel = heroItem.level;
                // Two values are read from the point: complexity is what gets recorded and
                // reported, and aiComplexity is what the match's AI uses.
                var complexity = point.GetCurrentComplexity(campaignMapInfo);

                UnityEngine.UI.Windows.Plugins.Analytics.Analytics.SendEvent("Campaign", "Campaign-Skirmish", skirmishMapId.ToString(), string.Format("Started {0}", complexity), 1);

                var aiComplexity = point.GetCurrentAIComplexity(campaignMapInfo);
                Debug.Log("AI Complexity: " + aiComplexity + ", complexity: " + complexity);

                BaseManager<CampaignManager>.instance.campaignMapInfo = campaignMapInfo;
                BaseManager<CampaignManager>.instance.mapInfo = mapInfo;
                BaseManager<CampaignManager>.instance.lastMapInfo = mapInfo;

                BaseManager<CampaignManager>.instance.complexity = complexity;

                BaseManager<CampaignManager>.instance.onVictory = onVictory;

                MultiplayerManager.Matching.Parameters matchParameters = new MultiplayerManager.Matching.Parameters().FillForLocalMatch();
                matchParameters.heroInfos = new List<MultiplayerManager.Matching.Parameters.HeroInfo>() { new MultiplayerManager.Matching.Parameters.HeroInfo(SocialUtils.GetActive().GetLocalProfile(), heroId) };
                matchParameters.heroClientId = heroId;
                matchParameters.heroLevel = heroLevel;
                matchParameters.heroSkinIndex = 0;
                matchParameters.heroSkinBuildingIndex = 0;
                matchParameters.mapId = point.GetMapId(campaignMapInfo);
                matchParameters.aiHero = point.GetHero(campaignMapInfo, out matchParameters.aiHeroLevel);
                matchParameters.aiBots = global::MW2.Database.Managers.DatabaseManager.GetFiltered<BotFriendInfo>(x => x.campaignSkirmishOnly == true);
                matchParameters.SetAIComplexity(aiComplexity);
                matchParameters.SetMode(Database.Map.Mode.FFA);
                matchParameters.SetWinMode(ModType.Conquest);

                // A defeat only sends analytics; no progress is written.
                matchParameters.onDefeat = () =>
                {
                    UnityEngine.UI.Windows.Plugins.Analytics.Analytics.SendEvent("Campaign", "Campaign-Skirmish", skirmishMapId.ToString(), string.Format("Defeat {0}", complexity), 1);
                };
                // The match's callback and then onVictory both run after SetCompleted's server
                // request answers, whether it succeeded or failed.
                matchParameters.onVictory = callback =>
                {
                    UnityEngine.UI.Windows.Plugins.Analytics.Analytics.SendEvent("Campaign", "Campaign-Skirmish", skirmishMapId.ToString(), string.Format("Victory {0}", complexity), 1);
                    SetCompleted(campaignMapInfo, mapInfo, complexity, result =>
                    {
                        if (callback != null)
                        {
                            callback();
                        }
                        if (onVictory != null)
                        {
                            onVictory();
                        }
                    });
                };

                WindowSystem.Show<WaitingScreen>(
                    w =>
                    {
                        w.OnParametersPass(matchParameters);
                    });
            });
        }
   
        /// <summary>
        /// Does nothing unless the map has a mapGroup. That map is played with the stored group,
        /// difficulty, hero and callback, but saveMap is false, so the stored mapInfo and
        /// lastMapInfo stay unchanged.
        /// </summary>
        public static void StartNextMap(MapBaseInfo mapInfo)
        {
            if (mapInfo.campaign.mapGroup != null)
            {
                StartMap(BaseManager<CampaignManager>.instance.campaignMapInfo, 
                    mapInfo.campaign.mapGroup, 
                    BaseManager<CampaignManager>.instance.complexity,
                    BaseManager<CampaignManager>.instance.complexityMax,
                    BaseManager<CampaignManager>.instance.heroId,
                    BaseManager<CampaignManager>.instance.heroLevel,
                    BaseManager<CampaignManager>.instance.onVictory, false);
            }
        }

        /// <summary>
        /// GetNextMapInfo returns null for a missing or locked map, so this relies on an open next
        /// map existing; its complexityMax becomes the stored maximum.
        /// </summary>
        public static void StartNextMap(AIComplexity complexity, int heroId, int heroLevel)
        {
            AIComplexity complexityMax;
            StartMap(BaseManager<CampaignManager>.instance.campaignMapInfo, 
                GetNextMapInfo(out complexityMax), 
                complexity, complexityMax, 
                heroId, heroLevel,
                BaseManager<CampaignManager>.instance.onVictory);
        }

        /// <summary>
        /// Replays the stored map with all stored settings.
        /// </summary>
        public static void StartMap()
        {
            StartMap(BaseManager<CampaignManager>.instance.campaignMapInfo, BaseManager<CampaignManager>.instance.mapInfo, 
                BaseManager<CampaignManager>.instance.complexity, 
                BaseManager<CampaignManager>.instance.complexityMax,
                BaseManager<CampaignManager>.instance.heroId,
                BaseManager<CampaignManager>.instance.heroLevel,
                BaseManager<CampaignManager>.instance.onVictory);
        }

        /// <summary>
        /// All setup runs inside SetInactive's callback, so the previous tutorial window is already
        /// hidden and the tutorial reset before the new state is written. SetActive then leaves any
        /// multiplayer session. The match takes its modes and win mode from the map's preferences,
        /// and tutorial maps run without a gameplay timeout.
        /// </summary>
        public static void StartMap(CampaignMapInfo campaignMapInfo,
                                    MapBaseInfo mapInfo, 
                                    AIComplexity complexity, 
                                    AIComplexity maxComplexity,
                                    int heroId, 
                                    int heroLevel, 
                                    Action onVictory = null, 
                                    bool saveMap = true)
        {
            SetInactive(() =>
            {
                SetActive();

                BaseManager<CampaignManager>.instance.campaignMapInfo = campaignMapInfo;
                if (saveMap == true)
                {
                    BaseManager<CampaignManager>.instance.mapInfo = mapInfo;
                    BaseManager<CampaignManager>.instance.lastMapInfo = mapInfo;
                }
                BaseManager<CampaignManager>.instance.complexity = complexity;
                BaseManager<CampaignManager>.instance.complexityMax = maxComplexity;

                BaseManager<CampaignManager>.instance.heroId = heroId;
                BaseManager<CampaignManager>.instance.heroLevel = heroLevel;

                BaseManager<CampaignManager>.instance.onVictory = onVictory;

                // Captured so the victory handler records completion against the group passed to
                // this call, whatever the instance field holds by then.
                var currentGroupInfo = campaignMapInfo;

                UnityEngine.UI.Windows.Plugins.Analytics.Analytics.SendEvent("Campaign", "Campaign", mapInfo.mapId.ToString(), string.Format("Started {0}", complexity), 1);

                MultiplayerManager.Matching.Parameters matchParameters = new MultiplayerManager.Matching.Parameters().FillForCampaign();
                matchParameters.SetMode(mapInfo.preferences.modes);
                matchParameters.SetWinMode(mapInfo.preferences.gameMode);
                matchParameters.heroInfos = new List<MultiplayerManager.Matching.Parameters.HeroInfo>() { new MultiplayerManager.Matching.Parameters.HeroInfo(SocialUtils.GetActive().GetLocalProfile(), heroId) };
                matchParameters.mapId = mapInfo.mapId;
                matchParameters.withoutGameplayTimeout = mapInfo.preferences.tutorial;
                matchParameters.SetAIComplexity(complexity);

                matchParameters.onDefeat = () =>
                {
                    UnityEngine.UI.Windows.Plugins.Analytics.Analytics.SendEvent("Campaign", "Campaign", mapInfo.mapId.ToString(), string.Format("Defeat {0}", complexity), 1);
                };

                matchParameters.onVictory = callback =>
                {
                    UnityEngine.UI.Windows.Plugins.Analytics.Analytics.SendEvent("Campaign", "Campaign", mapInfo.mapId.ToString(), string.Format("Victory {0}", complexity), 1);
                    SetCompleted(currentGroupInfo, mapInfo, complexity, result =>
                    {
                        if (callback != null)
                        {
                            callback();
                        }
						if (onVictory != null)
						{
							onVictory();
						}
                    });
                };

                WindowSystem.Show<WaitingScreen>(
                    w =>
                    {
                        w.OnParametersPass(matchParameters);
                    });
            }, saveMap);
        }

        /// <summary>
        /// Takes one of three paths. With no window, onComplete runs now. If the window is already
        /// hidden after Hide, the field is cleared and onComplete runs now. If hiding is still in
        /// progress, a one-shot OnHideEndLate handler unregisters itself, clears the field and then
        /// runs onComplete. The window is removed from the current tutorial before it is hidden.
        /// </summary>
        private static void CleanLastWindow(Action onComplete)
        {
            if (BaseManager<CampaignManager>.instance.lastWindow != null)
            {
                if (BaseManager<CampaignManager>.instance.currentTutorial != null)
                {
                    BaseManager<CampaignManager>.instance.currentTutorial.RemoveWindow(BaseManager<CampaignManager>.instance.lastWindow);
                }

                BaseManager<CampaignManager>.instance.lastWindow.Hide();
                if (BaseManager<CampaignManager>.instance.lastWindow.GetState() != UnityEngine.UI.Windows.WindowObjectState.Hidden)
                {
                    // Assigned null first so the lambda can refer to itself when unregistering.
                    UnityEngine.Events.UnityAction action = null;
                    action = () =>
                    {
                        if (BaseManager<CampaignManager>.instance.lastWindow != null)
                        {
                            BaseManager<CampaignManager>.instance.lastWindow.events.onEveryInstance.Unregister(UnityEngine.UI.Windows.WindowEventType.OnHideEndLate, action);
                        }

                        BaseManager<CampaignManager>.instance.lastWindow = null;
                        if (onComplete != null)
                        {
                            onComplete();
                        }
                    };
                    BaseManager<CampaignManager>.instance.lastWindow.events.onEveryInstance.Register(UnityEngine.UI.Windows.WindowEventType.OnHideEndLate, action);
                }
                else
                {
                    BaseManager<CampaignManager>.instance.lastWindow = null;
                    if (onComplete != null)
                    {
                        onComplete();
                    }
                }
            }
            else
            {
                if (onComplete != null)
                {
                    onComplete();
                }
            }
        }

        /// <summary>
        /// Only while active: hides the current window and resets the index, so the next Play
        /// resets the tutorial and shows its first window. The index is reset right away even if
        /// the hide finishes later.
        /// </summary>
        public static void PlayStart()
        {
            if (IsActive() == true)
            {
                CleanLastWindow(null);
                BaseManager<CampaignManager>.instance.currentWindowIndex = -1;
            }
        }

        /// <summary>
        /// Advances the current tutorial; with no tutorial set, Play returns without doing
        /// anything.
        /// </summary>
        public static void PlayNext()
        {
            Play(BaseManager<CampaignManager>.instance.currentTutorial);
        }

        /// <summary>
        /// Windows are registered only when the tutorial differs from the current one. Calling Play
        /// marks the campaign active even outside StartMap. An index of -1 resets the tutorial
        /// first. The next window is chosen only after the previous one has finished hiding.
        /// </summary>
        public static void Play(MapTutorialModule tutorial)
        {
            if (tutorial == null || tutorial.IsValid() == false)
            {
                return;
            }
            if (IsTutorialActive() == false)
            {
                return;
            }

            if (BaseManager<CampaignManager>.instance.currentTutorial != tutorial)
            {
                tutorial.RegisterWindows(tutorial.GetPlatformWindows());
            }

            BaseManager<CampaignManager>.instance.currentTutorial = tutorial;
            BaseManager<CampaignManager>.instance.isActive = true;

            if (BaseManager<CampaignManager>.instance.currentWindowIndex == -1)
            {
                tutorial.Reset();
            }

            CleanLastWindow(() =>
            {
                // Incremented inside the callback so the index matches the window actually shown.
                // For example, with three windows, successive calls show 0, 1 and 2; a fourth call
                // raises the index to 3 and shows nothing, and lastWindow stays null.
                BaseManager<CampaignManager>.instance.currentWindowIndex++;
                var windows = tutorial.GetPlatformWindows();
                if (windows != null && BaseManager<CampaignManager>.instance.currentWindowIndex < windows.Length)
                {
                    var w = WindowSystem.Show(windows[BaseManager<CampaignManager>.instance.currentWindowIndex]);
                    tutorial.AddWindow(w);
                    BaseManager<CampaignManager>.instance.lastWindow = w;
                }
            });
        }

        #endregion
    }
}
