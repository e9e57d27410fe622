/*
 * Holds the game's central database asset: inspector-assigned resource references for mod types,
 * player counts, modes, UI layouts, avatars, info popups, gameplay prefabs, cursors, maps and
 * editor visualizers. Most of these are exposed as properties that resolve their reference on
 * every read. Initialize must run before any GetFiltered call, because it fills cacheItems from
 * headerResources. The query methods hash the requested type's full name, take that bucket, skip
 * resources whose isMono flag does not match, resolve each reference and run it through a shared
 * filter on predicate, test variant and version range. Index-paired arrays at the end map enum
 * values to localization keys and icons.
 */
using UnityEngine;
using UnityEngine.UI.Windows.Extensions;

namespace MW2.Database {
    using System.Collections.Generic;
    using MW2.Gameplay.Modules.Units;
    using System.Linq;
    using Assets.Scripts;
    using Assets.Scripts.ProfilerTools;
    using MW2.Gameplay.Modules.Mods;
    using MW2.Managers;
    using MW2.UI;
    using MW2.UI.Gameplay;
    using MW2.UI.Gameplay.HUD;
    using ME;
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Components;
    using UnityEngine.UI.Windows.Plugins.Localization;
    using Assets.Tools.Utils;

    public class DatabaseMap : ScriptableObject {

        /// <summary>
        /// Index built by Initialize: each id from a header resource's resourceIds maps to every
        /// header resource listing it, in headerResources order. Queries key it by
        /// TypeUtils.GetJavaHash of a type's full name, so an item is reachable only under ids
        /// equal to such a hash.
        /// </summary>
        private Dictionary<long, List<ResourceAuto>> cacheItems = new Dictionary<long, List<ResourceAuto>>();

        /// <summary>
        /// Source list for cacheItems. Assigning new entries here has no effect on queries until
        /// Initialize runs again.
        /// </summary>
        public ResourceAuto[] headerResources;

        [Header("Mod Types")]
        public ModType[] modTypes;
        /// <summary>
        /// Parallel to modTypes: the key at index i belongs to modTypes[i], so both arrays must
        /// keep the same order and length.
        /// </summary>
        public LocalizationKey[] keyModTypes;
        /// <summary>
        /// Parallel to modTypes by index, like keyModTypes; read by
        /// GetModTypeDescriptionLocalization.
        /// </summary>
        public LocalizationKey[] keyModTypesDescription;
        public ResourcesAutoContainer modTypeIconsContainer;
        /// <summary>
        /// Calls GetItems on the container on every read, and GetModTypeIcon indexes it with
        /// positions taken from modTypes, so the container's item order must match modTypes.
        /// </summary>
        public Sprite[] modTypeIcons { get { return this.modTypeIconsContainer.GetItems<Sprite>(); } }

        /// <summary>
        /// Separate list from modTypes, paired by index with keyModTypesWithRandom and used only by
        /// GetModTypeLocalizationWithRandom.
        /// </summary>
        public ModType[] modTypesWithRandom;
        public LocalizationKey[] keyModTypesWithRandom;

        [Header("Players")]
        public AwardInfo.PlayersCount[] keyPlayers;
        public LocalizationKey[] keyPlayersCount;

        [Header("Modes")]
        public MW2.Database.Map.Mode[] modes;
        public LocalizationKey[] keyModes;

        [Header("UI")]
        public LocalizationKey[] keyUISizes;
        public ResourcesAutoContainer uiSizesContainer;
        public WindowLayoutPreferences[] uiSizes { get { return this.uiSizesContainer.GetItems<WindowLayoutPreferences>(); } }

        public LocalizationKey[] keyUISizesMobile;
        public ResourcesAutoContainer uiSizesMobileContainer;
        public WindowLayoutPreferences[] uiSizesMobile { get { return this.uiSizesMobileContainer.GetItems<WindowLayoutPreferences>(); } }

        [Header("Avatars")]
        public ResourcesAutoContainer avatarsContainer;
        /// <summary>
        /// Resolved from the container on every read. GetRandomAvatarIndex and GetAvatarByIndex use
        /// it as a list whose indexes are shifted by one.
        /// </summary>
        public Texture2D[] avatars { get { return this.avatarsContainer.GetItems<Texture2D>(); } }

        [Header("Info Popups")]
        public ResourceAuto popupInfoWarSpiritsResource;
        public ResourceAuto popupInfoWarSpiritsRestoreResource;
        public ResourceAuto popupInfoMission17001ClickResource;
        public ResourceAuto popupInfoMission17007CompleteResource;
        public ResourceAuto popupInfoNoWarSpiritsResource;
        public ResourceAuto popupInfoUpgradeResource;
        public ResourceAuto popupInfoCampaignLockByRatingResource;

        /// <summary>
        /// Each popup property resolves its resource reference on every read. UpdateDataBaseItems
        /// validates the seven backing resources.
        /// </summary>
        public InfoPopupSourceInfo popupInfoWarSpirits { get { return this.popupInfoWarSpiritsResource.GetDirectRef<InfoPopupSourceInfo>(); } }
        public InfoPopupSourceInfo popupInfoWarSpiritsRestore { get { return this.popupInfoWarSpiritsRestoreResource.GetDirectRef<InfoPopupSourceInfo>(); } }
        public InfoPopupSourceInfo popupInfoMission17001Click { get { return this.popupInfoMission17001ClickResource.GetDirectRef<InfoPopupSourceInfo>(); } }
        public InfoPopupSourceInfo popupInfoMission17007Complete { get { return this.popupInfoMission17007CompleteResource.GetDirectRef<InfoPopupSourceInfo>(); } }
        public InfoPopupSourceInfo popupInfoNoWarSpirits { get { return this.popupInfoNoWarSpiritsResource.GetDirectRef<InfoPopupSourceInfo>(); } }
        public InfoPopupSourceInfo popupInfoUpgrade { get { return this.popupInfoUpgradeResource.GetDirectRef<InfoPopupSourceInfo>(); } }
        public InfoPopupSourceInfo popupInfoCampaignLockByRating { get { return this.popupInfoCampaignLockByRatingResource.GetDirectRef<InfoPopupSourceInfo>(); } }

        /// <summary>
        /// FormerlySerializedAs makes Unity load values saved under the older capitalised field
        /// names onto these fields.
        /// </summary>
        [Header("Gameplay Sources")]
        [UnityEngine.Serialization.FormerlySerializedAs("GameplayMapResource")]
        public ResourceAuto gameplayMapResource;
        /// <summary>
        /// Every gameplay property below goes through this getter first and then resolves one
        /// resource held by GameplayDatabaseMap, so each read resolves two references.
        /// </summary>
        public GameplayDatabaseMap gameplayDatabaseMap { get { return this.gameplayMapResource.GetDirectRef<GameplayDatabaseMap>(); } }

        public BattleParametersInfo battleParametersDefault { get { return this.gameplayDatabaseMap.battleParametersDefault; } }
        public BuildingMenuComponent buildingMenu { get { return this.gameplayDatabaseMap.buildingMenuResource.GetDirectRef<BuildingMenuComponent>(); } }
        public BuildingMenuComponent buildingMenuMobile { get { return this.gameplayDatabaseMap.buildingMenuMobileResource.GetDirectRef<BuildingMenuComponent>(); } }
        public BuildingMenuComponent buildingMenuTvOS { get { return this.gameplayDatabaseMap.buildingMenuTvOSResource.GetDirectRef<BuildingMenuComponent>(); } }
        
        public MW2.Gameplay.Scene.Point pointSource { get { return this.gameplayDatabaseMap.pointSourceResource.GetDirectRef<MW2.Gameplay.Scene.Point>(); } }
        public MW2.Gameplay.Scene.DestructibleObject destructibleObjectSource { get { return this.gameplayDatabaseMap.destructibleObjectSourceResource.GetDirectRef<MW2.Gameplay.Scene.DestructibleObject>(); } }
        public MW2.Gameplay.Scene.Special specialSource { get { return this.gameplayDatabaseMap.specialSourceResource.GetDirectRef<MW2.Gameplay.Scene.Special>(); } }
        
        public UnityEngine.Material grayscale { get { return this.gameplayDatabaseMap.grayscaleResource.GetDirectRef<UnityEngine.Material>(); } }
        public ParticleSystem towerRange1Source { get { return this.gameplayDatabaseMap.towerRange1SourceResource.GetDirectRef<ParticleSystem>(); } }
        public ParticleSystem towerRange2Source { get { return this.gameplayDatabaseMap.towerRange2SourceResource.GetDirectRef<ParticleSystem>(); } }
        public ParticleSystem towerRange3Source { get { return this.gameplayDatabaseMap.towerRange3SourceResource.GetDirectRef<ParticleSystem>(); } }
        public ParticleSystem towerRange4Source { get { return this.gameplayDatabaseMap.towerRange4SourceResource.GetDirectRef<ParticleSystem>(); } }
        public MW2.Gameplay.Scene.Shadows.PointUIShadow shadowPointSource { get { return this.gameplayDatabaseMap.shadowPointSourceResource.GetDirectRef<MW2.Gameplay.Scene.Shadows.PointUIShadow>(); } }
        public ParticleSystem deathSource { get { return this.gameplayDatabaseMap.deathSourceResource.GetDirectRef<ParticleSystem>(); } }
        public ParticleSystem soulsSource { get { return this.gameplayDatabaseMap.soulsSourceResource.GetDirectRef<ParticleSystem>(); } }
        public ParticleSystem flyingSoulsSource { get { return this.gameplayDatabaseMap.flyingSoulsSourceResource.GetDirectRef<ParticleSystem>(); } }
        public ParticleSystem electroShockSoulsSource { get { return this.gameplayDatabaseMap.electroShockSoulsSourceResource.GetDirectRef<ParticleSystem>(); } }
        public ParticleSystem fireDeathSoulsSource { get { return this.gameplayDatabaseMap.fireDeathSoulsSourceResource.GetDirectRef<ParticleSystem>(); } }
        public ParticleSystem fireTrailSource { get { return this.gameplayDatabaseMap.fireTrailSourceResource.GetDirectRef<ParticleSystem>(); } }
        public ParticleSystem despawnHouseMainSource { get { return this.gameplayDatabaseMap.despawnHouseMainSourceResource.GetDirectRef<ParticleSystem>(); } }
        public ParticleSystem despawnHouseSmallSource { get { return this.gameplayDatabaseMap.despawnHouseSmallSourceResource.GetDirectRef<ParticleSystem>(); } }
        public ParticleSystem despawnSmithySource { get { return this.gameplayDatabaseMap.despawnSmithySourceResource.GetDirectRef<ParticleSystem>(); } }
        public ParticleSystem despawnTowerSource { get { return this.gameplayDatabaseMap.despawnTowerSourceResource.GetDirectRef<ParticleSystem>(); } }
        public ParticleSystem despawnSpecialSource { get { return this.gameplayDatabaseMap.despawnSpecialSourceResource.GetDirectRef<ParticleSystem>(); } }

        private ResourceBase[] _cursorNormals;
        [Header("Cursors Sources")]
        public ResourceAuto cursorNormalResource;
        public ResourceAuto cursorNormal25Resource;
        public ResourceAuto cursorNormal50Resource;
        public ResourceAuto cursorNormal75Resource;
        public ResourceAuto cursorNormal100Resource;
        /// <summary>
        /// Built lazily, in the order base, 25, 50, 75, 100, so index 0 is the base cursor and
        /// index 4 the 100 variant. The cache is rebuilt only when it is null or empty;
        /// CreateResourceArray returns five entries, so after the first read, later changes to the
        /// five fields are not seen.
        /// </summary>
        public ResourceBase[] CursorNormals { 
            get {
                if (_cursorNormals == null || _cursorNormals.Length == 0) {
                    _cursorNormals = this.CreateResourceArray(cursorNormalResource, cursorNormal25Resource, cursorNormal50Resource, cursorNormal75Resource, cursorNormal100Resource);
                }
                return _cursorNormals; 
            } 
        }

        private ResourceBase[] _cursorHovered;
        public ResourceAuto cursorHoveredResource;
        public ResourceAuto cursorHovered25Resource;
        public ResourceAuto cursorHovered50Resource;
        public ResourceAuto cursorHovered75Resource;
        public ResourceAuto cursorHovered100Resource;
        /// <summary>
        /// Lazy cache built the same way as CursorNormals, in the order base, 25, 50, 75, 100.
        /// </summary>
        public ResourceBase[] CursorHovered {
            get {
                if (_cursorHovered == null || _cursorHovered.Length == 0) {
                    _cursorHovered = this.CreateResourceArray(cursorHoveredResource, cursorHovered25Resource, cursorHovered50Resource, cursorHovered75Resource, cursorHovered100Resource);
                }
                return _cursorHovered;
            }
        }

        private ResourceBase[] _cursorHoveredWrong;
        public ResourceAuto cursorHoveredWrongResource;
        public ResourceAuto cursorHoveredWrong25Resource;
        public ResourceAuto cursorHoveredWrong50Resource;
        public ResourceAuto cursorHoveredWrong75Resource;
        public ResourceAuto cursorHoveredWrong100Resource;
        /// <summary>
        /// Same lazy five-entry cache as CursorNormals, for the hovered-wrong cursor set.
        /// </summary>
        public ResourceBase[] CursorHoveredWrong {
            get {
                if (_cursorHoveredWrong == null || _cursorHoveredWrong.Length == 0) {
                    _cursorHoveredWrong = this.CreateResourceArray(cursorHoveredWrongResource, cursorHoveredWrong25Resource, cursorHoveredWrong50Resource, cursorHoveredWrong75Resource, cursorHoveredWrong100Resource);
                }
                return _cursorHoveredWrong;
            }
        }

        private ResourceBase[] _cursorAction;
        public ResourceAuto cursorActionResource;
        public ResourceAuto cursorAction25Resource;
        public ResourceAuto cursorAction50Resource;
        public ResourceAuto cursorAction75Resource;
        public ResourceAuto cursorAction100Resource;
        /// <summary>
        /// Same lazy five-entry cache as CursorNormals, for the action cursor set.
        /// </summary>
        public ResourceBase[] CursorAction {
            get {
                if (_cursorAction == null || _cursorAction.Length == 0) {
                    _cursorAction = this.CreateResourceArray(cursorActionResource, cursorAction25Resource, cursorAction50Resource, cursorAction75Resource, cursorAction100Resource);
                }
                return _cursorAction;
            }
        }

        private ResourceBase[] _cursorDraggable;
        public ResourceAuto cursorDraggableResource;
        public ResourceAuto cursorDraggable25Resource;
        public ResourceAuto cursorDraggable50Resource;
        public ResourceAuto cursorDraggable75Resource;
        public ResourceAuto cursorDraggable100Resource;
        /// <summary>
        /// Same lazy five-entry cache as CursorNormals, for the draggable cursor set.
        /// </summary>
        public ResourceBase[] CursorDraggable {
            get {
                if (_cursorDraggable == null || _cursorDraggable.Length == 0) {
                    _cursorDraggable = this.CreateResourceArray(cursorDraggableResource, cursorDraggable25Resource, cursorDraggable50Resource, cursorDraggable75Resource, cursorDraggable100Resource);
                }
                return _cursorDraggable;
            }
        }

        /// <summary>
        /// Copies the params array into a new array of the same length and order. The cursor
        /// properties use the copy as their cache.
        /// </summary>
        private ResourceBase[] CreateResourceArray(params ResourceBase[] resources) {
            ResourceBase[] returnArray = new ResourceBase[resources.Length];
            for (int loop = 0; loop < resources.Length; ++ loop) {
                returnArray[loop] = resources[loop];
            }
            return returnArray;
        }

        public ResourceAuto cursorSkillResource;
        /// <summary>
        /// Single cursor with no size variants; it is not part of any cursor array.
        /// </summary>
        public Texture2D cursorSkill { get { return this.cursorSkillResource.GetDirectRef<Texture2D>(); } }

        [Header("Audio")]
        public AudioManager.Audio audio;

        [Header("Maps Info's")]
        [UnityEngine.Serialization.FormerlySerializedAs("MapsResourcesContainer")]
        public ResourcesAutoContainer mapsResourcesContainer;
        /// <summary>
        /// Resolved from the container on every read.
        /// </summary>
        public MapBaseInfo[] maps { get { return this.mapsResourcesContainer.GetItems<MapBaseInfo>(); } }

        [Header("Bundles configuration")]
        [UnityEngine.Serialization.FormerlySerializedAs("BundlesConfiguration")]
        public AssetBundlesConfiguration bundlesConfiguration;

        [Header("Editor")]
        public ResourceAuto editorRouteSourceResource;
        public MapEditor.SplineVisualizer editorRouteSource { get { return this.editorRouteSourceResource.GetDirectRef<MapEditor.SplineVisualizer>(); } }

        public ResourceAuto editorZoneSourceResource;
        public MapEditor.ZoneVisualizer editorZoneSource { get { return this.editorZoneSourceResource.GetDirectRef<MapEditor.ZoneVisualizer>(); } }

        /// <summary>
        /// Clears the index first, so calling it again rebuilds the index instead of appending
        /// duplicates. A resource listing the same id twice is added to that id's list twice. A
        /// header resource with several ids appears in several lists.
        /// </summary>
        public void Initialize() {
            this.cacheItems.Clear();
            for (int i = 0, cnt = this.headerResources.Length; i < cnt; ++i) {
                foreach (var resourceId in this.headerResources[i].resourceIds) {
                    List<ResourceAuto> list;
                    if (this.cacheItems.TryGetValue(resourceId, out list) == true) {
                        list.Add(this.headerResources[i]);
                    } else {
                        list = new List<ResourceAuto>() { this.headerResources[i] };
                        this.cacheItems.Add(resourceId, list);
                    }
                }
            }
        }

        private void AddMapInfo(Object mapInfo) {
        }

        /// <summary>
        /// Shared filter for plain database items. The item passes only when it casts to T, the
        /// predicate is null or accepts it, the test-variant check is off or matches, and the
        /// current ProductInfo.VERSION lies inside each enabled bound (both bounds inclusive).
        /// </summary>
        private bool FilterItemPredicate_INTERNAL<T>(DatabaseItemBase item, System.Func<T, bool> predicate) where T : DatabaseItemBase {
            var version = ProductInfo.VERSION;
            var itemT = item as T;
            var actualPlatform = SocialUtils.GetActive();
            // Subtraction binds tighter than the shift, so the profile variant selects bit
            // (variant - 1) of the item's mask. Example: profile variant 3 tests 1 << 2 = 4, so an
            // item mask of 6 passes and a mask of 1 fails. With no active platform the flag is
            // false, so items with testVariantCheck set are rejected.
            var isTestVariant = (actualPlatform != null && ((int)item.testVariant & (1 << (int)actualPlatform.GetLocalProfile().testVariant - 1)) != 0);
            return (
                   itemT != null 
                   && (predicate == null || predicate(itemT) == true)
                   && (item.testVariantCheck == false || isTestVariant == true)
                   && (item.versionFrom.enabled == false || version >= item.versionFrom.version) 
                   && (item.versionTo.enabled == false || version <= item.versionTo.version));
        }

        /// <summary>
        /// Same rules as the overload above, for mono items. Here the platform profile is read only
        /// when testVariantCheck is set, because the &amp;&amp; operator short-circuits.
        /// </summary>
        private bool FilterItemPredicate_INTERNAL<T>(DatabaseMonoItemBase item, System.Func<T, bool> predicate) where T : DatabaseMonoItemBase {
            var version = ProductInfo.VERSION;
            var actualPlatform = SocialUtils.GetActive();
            return (item is T 
                   && (predicate == null || predicate(item as T) == true)
                   && (item.testVariantCheck == false || (actualPlatform != null && ((int)item.testVariant & (1 << (int)actualPlatform.GetLocalProfile().testVariant - 1)) != 0))
                   && (item.versionFrom.enabled == false || version >= item.versionFrom.version) 
                   && (item.versionTo.enabled == false || version <= item.versionTo.version));
        }
        
        /// <summary>
        /// Returns null when the type has no bucket or the bucket holds no non-mono items. It
        /// returns an empty array when items exist but none pass the filter. The result is in
        /// headerResources order.
        /// </summary>
        public T[] GetFiltered<T>(System.Func<T, bool> predicate = null) where T : DatabaseItemBase {
            
            T[] result = null;

            List<ResourceAuto> list;
            // Both working lists come from ClassPool and go back through Despawn before returning.
            // The returned array is a separate copy made by ToArray.
            var items = ClassPool.Spawn<List<T>>(null);
            var direct = ClassPool.Spawn<List<T>>(null);
            var type = typeof(T);
            var hashType = TypeUtils.GetJavaHash(type.FullName);
            var battlefieldId = GameProfiler.BeginWatch(string.Format("GetFiltered DirectRefs TYPE {0}", type), isProdDebugOnly: false);
            if (this.cacheItems.TryGetValue(hashType, out list) == true) {
                if (list != null) {
                    for (int i = 0; i < list.Count; ++i) {
                        var item = list[i];
                        // Mono resources are served by GetFilteredMono instead. The isMono flag
                        // decides which query sees a resource.
                        if (item.isMono == true) continue;
                        var directItem = item.GetDirectRef<T>();
                        items.Add(directItem);
                    }
                }
            }

            battlefieldId = GameProfiler.BeginWatch(string.Format("GetFiltered of TYPE {0}", type), isProdDebugOnly: false);
            if (items.Count > 0) {

                for (int i = 0, cnt = items.Count; i < cnt; ++i) {
                    var item = items[i];
                    if (this.FilterItemPredicate_INTERNAL<T>(item, predicate)) {
                        direct.Add(item);
                    }
                }

                result = direct.ToArray();

            }
            
            items.Despawn();
            direct.Despawn();
            return result;
            
        }

        /// <summary>
        /// Returns the cached list itself, mono and non-mono entries alike, so changes to it alter
        /// what later queries see. When the type is not indexed, a list spawned from ClassPool is
        /// returned instead.
        /// </summary>
        public List<ResourceAuto> GetFilteredResources<T>() where T : DatabaseItemBase {

            List<ResourceAuto> list;
            var type = typeof(T);
            var hashType = TypeUtils.GetJavaHash(type.FullName);
            if (this.cacheItems.TryGetValue(hashType, out list) == true) {
                return list;
            }
            return ClassPool.Spawn<List<ResourceAuto>>(null);

        }
        
        /// <summary>
        /// Returns the first non-mono item, in headerResources order, that passes the filter, or
        /// null when none does or the type is not indexed.
        /// </summary>
        public T GetFilteredFirst<T>(System.Func<T, bool> predicate = null) where T : DatabaseItemBase {
            
            List<ResourceAuto> items = null;
            var hashType = TypeUtils.GetJavaHash(typeof(T).FullName);
            List<ResourceAuto> list;
            if (this.cacheItems.TryGetValue(hashType, out list) == true) {
                items = list;
            }
            if (items != null) {
                for (int i = 0, cnt = items.Count; i < cnt; ++i) {
                    var item = items[i];
                    if (item.isMono == true) continue;
                    var directRef = item.GetDirectRef<T>();
                    if (this.FilterItemPredicate_INTERNAL<T>(directRef, predicate) == true) {
                        return directRef;
                    }
                }
            }

            return null;

        }

        /// <summary>
        /// Validates the seven info-popup resources; it runs first in Validate.
        /// </summary>
        private void UpdateDataBaseItems() {
            this.popupInfoCampaignLockByRatingResource.Validate();
            this.popupInfoMission17001ClickResource.Validate();
            this.popupInfoMission17007CompleteResource.Validate();
            this.popupInfoNoWarSpiritsResource.Validate();
            this.popupInfoUpgradeResource.Validate();
            this.popupInfoWarSpiritsResource.Validate();
            this.popupInfoWarSpiritsRestoreResource.Validate();
        }

        /// <summary>
        /// Resolves gameplayDatabaseMap through its property, so the gameplay resource must resolve
        /// before its own Validate can run. headerResources and mapsResourcesContainer are not
        /// validated here.
        /// </summary>
        public void Validate() {
            this.UpdateDataBaseItems(); 

            this.gameplayDatabaseMap.Validate();

            this.modTypeIconsContainer.Validate();
            this.uiSizesContainer.Validate();
            this.uiSizesMobileContainer.Validate();
            this.avatarsContainer.Validate();

            this.cursorNormalResource.Validate();
            this.cursorNormal25Resource.Validate();
            this.cursorNormal50Resource.Validate();
            this.cursorNormal75Resource.Validate();
            this.cursorNormal100Resource.Validate();
            this.cursorHoveredResource.Validate();
            this.cursorHovered25Resource.Validate();
            this.cursorHovered50Resource.Validate();
            this.cursorHovered75Resource.Validate();
            this.cursorHovered100Resource.Validate();
            this.cursorHoveredWrongResource.Validate();
            this.cursorHoveredWrong25Resource.Validate();
            this.cursorHoveredWrong50Resource.Validate();
            this.cursorHoveredWrong75Resource.Validate();
            this.cursorHoveredWrong100Resource.Validate();
            this.cursorActionResource.Validate();
            this.cursorAction25Resource.Validate();
            this.cursorAction50Resource.Validate();
            this.cursorAction75Resource.Validate();
            this.cursorAction100Resource.Validate();
            this.cursorSkillResource.Validate();
            this.cursorDraggableResource.Validate();
            this.cursorDraggable25Resource.Validate();
            this.cursorDraggable50Resource.Validate();
            this.cursorDraggable75Resource.Validate();
            this.cursorDraggable100Resource.Validate();

            this.editorRouteSourceResource.Validate();
            this.editorZoneSourceResource.Validate();
        }

        /// <summary>
        /// Mono counterpart of GetFiltered: it keeps only resources with isMono set and collects
        /// them in a ListPool list that is released after ToArray copies it. It returns null when
        /// the type has no bucket, and an empty array when the bucket exists but nothing passes.
        /// </summary>
        public T[] GetFilteredMono<T>(System.Func<T, bool> predicate = null) where T : DatabaseMonoItemBase {

            List<ResourceAuto> items = null;
            var type = typeof(T);
            var hashType = TypeUtils.GetJavaHash(type.FullName);
            List<ResourceAuto> list;
            if (this.cacheItems.TryGetValue(hashType, out list) == true) {
                items = list;
            }
            if (items != null) {
                
                var result = ListPool<T>.Get();
                for (int i = 0, cnt = items.Count; i < cnt; ++i) {
                    var item = items[i];
                    if (item.isMono == false) continue;
                    var directRef = item.GetDirectRef<T>();
                    if (this.FilterItemPredicate_INTERNAL<T>(directRef, predicate) == true) {
                        result.Add(directRef);
                    }
                }

                var arr = result.ToArray();
	            ListPool<T>.Release(result);
                return arr;
            }

            return null;

        }

        /// <summary>
        /// Returns the first mono item in headerResources order that passes the filter, or null.
        /// </summary>
        public T GetFilteredMonoFirst<T>(System.Func<T, bool> predicate = null) where T : DatabaseMonoItemBase {

            List<ResourceAuto> items = null;
            var type = typeof(T);
            var hashType = TypeUtils.GetJavaHash(type.FullName);
            List<ResourceAuto> list;
            if (this.cacheItems.TryGetValue(hashType, out list) == true) {
                items = list;
            }
            if (items != null) {
                for (int i = 0, cnt = items.Count; i < cnt; ++i) {
                    var item = items[i];
                    if (item.isMono == false) continue;
                    var directRef = item.GetDirectRef<T>();
                    if (this.FilterItemPredicate_INTERNAL<T>(directRef, predicate) == true) {
                        return directRef;
                    }
                }
            }

            return null;

        }
        
        /// <summary>
        /// Random.Range with ints excludes the upper bound, so the result runs from 1 to the avatar
        /// count. Example: 8 avatars give 1 through 8, and 0 never comes out.
        /// </summary>
        public int GetRandomAvatarIndex() {
            return UnityEngine.Random.Range(0, this.avatars.Length) + 1;
        }

        /// <summary>
        /// Indexes are one-based, matching GetRandomAvatarIndex. Zero or negative input falls back
        /// to 1, so GetAvatarByIndex(0) returns avatars[0].
        /// </summary>
        public Texture2D GetAvatarByIndex(int index) {
            if (index <= 0) index = 1;
            return this.avatars[index - 1];
        }

        /// <summary>
        /// The first matching position in modTypes picks the icon. When the type is absent, it
        /// returns null.
        /// </summary>
        public Sprite GetModTypeIcon(ModType type) {
            for (int i = 0; i < this.modTypes.Length; ++i) {
                if (this.modTypes[i] == type) return this.modTypeIcons[i];
            }
            return null;
        }

        /// <summary>
        /// Returns the key at the first matching position in modTypes, or a default key when the
        /// type is absent.
        /// </summary>
        public LocalizationKey GetModTypeLocalization(ModType type) {
            for (int i = 0; i < this.modTypes.Length; ++i) {
                if (this.modTypes[i] == type) return this.keyModTypes[i];
            }
            return default(LocalizationKey);
        }

        /// <summary>
        /// Searches modTypesWithRandom, not modTypes, and falls back to a default key.
        /// </summary>
        public LocalizationKey GetModTypeLocalizationWithRandom(ModType type) {
            for (int i = 0; i < this.modTypesWithRandom.Length; ++i) {
                if (this.modTypesWithRandom[i] == type) return this.keyModTypesWithRandom[i];
            }
            return default(LocalizationKey);
        }

        /// <summary>
        /// Uses the same modTypes position as GetModTypeLocalization, but reads the description
        /// array.
        /// </summary>
        public LocalizationKey GetModTypeDescriptionLocalization(ModType type) {
            for (int i = 0; i < this.modTypes.Length; ++i) {
                if (this.modTypes[i] == type) return this.keyModTypesDescription[i];
            }
            return default(LocalizationKey);
        }

        /// <summary>
        /// Returns the first match in keyPlayers paired by index with keyPlayersCount, or a default
        /// key.
        /// </summary>
        public LocalizationKey GetPlayersLocalization(AwardInfo.PlayersCount playersCount) {
            for (int i = 0; i < this.keyPlayers.Length; ++i) {
                if (this.keyPlayers[i] == playersCount) return this.keyPlayersCount[i];
            }
            return default(LocalizationKey);
        }

        /// <summary>
        /// Returns the first match in modes paired by index with keyModes, or a default key.
        /// </summary>
        public LocalizationKey GetModeLocalization(Map.Mode mode) {
            for (int i = 0; i < this.modes.Length; ++i) {
                if (this.modes[i] == mode) return this.keyModes[i];
            }
            return default(LocalizationKey);
        }

    }

}
