/*
 * Serializable map description and editing helpers. MapInfo holds one Data block with routes,
 * points, obstacles, players, zones and timing settings; nested types carry per-object settings
 * and pick values by AI complexity. When overrideMap is set, point reads go through a merge with
 * that map. Its points set the order and count, and a local point replaces one of them when it has
 * an equal position. Setting a position or removing a point then uses the merged index but only
 * touches local points, and players come wholly from the override map.
 */
namespace MW2.Database
{
    using System;
    using System.Collections.Generic;
    using Gameplay.Modules.AI;
    using Gameplay.Modules.DestructibleObjects;
    using Gameplay.Modules.Gameplay;
    using Gameplay.Modules.Mods;
    using static Gameplay.Modules.Routes.Spline;
    using Gameplay.Scene;
    using MW2.Gameplay;
    using MW2.Gameplay.Modules;
    using Map;
    using MW2.Managers;
    using UnityEngine.UI.Windows.Audio;
    using UI.GameplayTutorial;
    using UnityEngine;
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Plugins.Localization;
    using EnergySkills;
    using System.Linq;
	using MW2.Database.Shadows;

	public class MapInfo : DatabaseItem<MapInfo>
    {
        [Serializable]
        public class Data
        {
            [Serializable]
            public class Tutorial
            {
                /// <summary>
                /// Configured tutorial screens; IsValid looks only at this array, never at the
                /// runtime list.
                /// </summary>
                public TutorialScreenBase[] windows;
                /// <summary>
                /// Runtime list filled by AddWindow and emptied by Reset, kept apart from the
                /// configured windows; as a private unmarked field, Unity does not serialize it.
                /// </summary>
                private List<TutorialScreenBase> currentWindows = new List<TutorialScreenBase>();
                
                public void AddWindow(TutorialScreenBase screen)
                {
                    currentWindows.Add(screen);
                }

                public void Reset()
                {
                    currentWindows.Clear();
                }

                /// <summary>
                /// Returns a new array, so callers cannot change the runtime list through it.
                /// </summary>
                public TutorialScreenBase[] GetWindows()
                {
                    return currentWindows.ToArray();
                }

                public bool IsValid()
                {
                    return this.windows != null && this.windows.Length > 0;
                }
            }

            [Serializable]
            public class BotInfo
            {
                public AI.TriggerInfo triggerInfo;
            }

            [Serializable]
            public class Preferences
            {
                public ResourceAuto[] customLoadingImagesResource;
                public ResourceAuto preview;
                [BitMaskAttribute(typeof(BattleFlags))]
                public BattleFlags battleFlags;
                [BitMaskAttribute(typeof(BattleFlags))]
                public BattleFlags easyBattleFlags;
                [BitMaskAttribute(typeof(BattleFlags))]
                public BattleFlags normalBattleFlags;
                [BitMaskAttribute(typeof(BattleFlags))]
                public BattleFlags hardBattleFlags;
                [BitMaskAttribute(typeof(BattleFlags))]
                public BattleFlags expertBattleFlags;
                public MapMisc frontObject;
                public MapMisc backObject;
                public MW2.Gameplay.Modules.AI.Algorithm aiAlgorithm = MW2.Gameplay.Modules.AI.Algorithm.Bishop;
                public RaceInfo neutralRace;
                public Shadows.ShadowsInfo shadowsInfo;
                public Sprite background;
                public bool multiplayer;
                [BitMask(typeof(Mode))]
                public Mode modes = Mode.FFA;

				[BitMask(typeof(ModType))]
                public ModType gameMode = ModType.Conquest;
                public float kingOfTheHillFFAScore = 300;
                public float kingOfTheHillCoopScore = 600;
                
                /// <summary>
                /// Any complexity not listed falls back to the general battleFlags field.
                /// </summary>
                public BattleFlags GetBattleFlags(MW2.Managers.AIComplexity complexity)
                {
                    switch (complexity)
                    {
                        case AIComplexity.Easy: return this.easyBattleFlags;
                        case AIComplexity.Normal: return this.normalBattleFlags;
                        case AIComplexity.Hard: return this.hardBattleFlags;
                        case AIComplexity.Expert: return this.expertBattleFlags;
                        default: return this.battleFlags;
                    }
                }

                /// <summary>
                /// True when any bit is shared. With modes set to FFA (1), HasMode(COOP) computes 1
                /// &amp; 2 = 0 and is false, while HasMode(Any) computes 1 &amp; 3 = 1 and is true.
                /// </summary>
                public bool HasMode(Mode mode)
                {
                    return ((this.modes & mode) != 0);
                }
            }

            [Serializable]
            public class Audio
            {
                [AudioPopup(ClipType.Music)]
                public int id;
            }

            [Serializable]
            public class ObstacleInfo
            {
                public Gameplay.Scene.Obstacle prefab;
                public Data data;

                [Serializable]
                public class Data
                {
                    public Vector2 position;
                    public float angle;
                }
            }

            [Serializable]
            public class SpecialInfo
            {
                public Gameplay.Scene.Special prefab;
                public Data data;

                [Serializable]
                public class Data
                {
                    public Vector2 position;
                    public Gameplay.Scene.Special.Type type;
                    public float waitFirstStart;
                    public float everySeconds;
                    public float radius;
                    public float effectTime;
                    public float effectValue;
                }
            }

            [Serializable]
            public class GrassPointInfo
            {
                public int index;
                public Data data;

                [Serializable]
                public class Data
                {
                    public int maxCount;
                    public FormType form;
                    public Vector2 position;
                    public Vector2 size;
                    public float pSize;
                    public float pColorVariation;
                    public float pSizeVariation;
                }
            }

            [Serializable]
            public class PointInfo
            {
                [Serializable]
                public class Data
                {
                    public Database.PlayerInfo startOwner;
                    public MW2.Gameplay.Modules.Gameplay.PointInfo.Type startType;
                    public int startLevel;
                    public Vector2 position;
                    public EnergySkills.SkillData autostartSkill;
                    public int botPriority;
                    public int bottomIndex = -1;
                    public Color bottomColor = Color.white;
                    public bool isDominationPoint;
                    public bool isKingOfTheHillPoint;
                }

                public Data data;
            }

            [Serializable]
            public class DestructibleObjectInfo
            {
                [Serializable]
                public class Data
                {
                    [Serializable]
                    public class PointsGroup
                    {
                        public int[] indices;
                    }

                    public Vector2 position;
                    public int hp;
                    public float radius;
                    public global::MW2.Gameplay.Modules.DestructibleObjects.DestructibleObjectInfo.Type objectType;
                    public bool ignoreTowersDamage;
                    public float destroyDuration;
                    public Map.MapDestructibleObjectsModule.WayPair[] closedRoutes;
                    public PointsGroup[] destructIfCatched;
                }

                public Data data;
            }

            [Serializable]
            public class ZoneInfo
            {
                public Vector2[] points;
                public ZoneType zoneType = ZoneType.BlindZone;
                public float slowdownValue = 1f;
            }

            [Serializable]
            public class TimeMod
            {
                /// <summary>
                /// Defaults in seconds: 300, 240, 180 and 90 for the four complexities, and 300 for
                /// multiplayer.
                /// </summary>
                public float easyModeCooldown = (float)TimeSpan.FromMinutes(5).TotalSeconds;
                public float normalModeCooldown = (float)TimeSpan.FromMinutes(4).TotalSeconds;
                public float hardModeCooldown = (float)TimeSpan.FromMinutes(3).TotalSeconds;
                public float expertModeCooldown = (float)TimeSpan.FromMinutes(1.5f).TotalSeconds;
                public float multiplayerModeCooldown = (float)TimeSpan.FromMinutes(5).TotalSeconds;

                /// <summary>
                /// The multiplayer flag wins over complexity, and an unlisted complexity gets the
                /// easy cooldown.
                /// </summary>
                public float GetCooldown(MW2.Managers.AIComplexity complexity, bool multiplayer)
                {
                    if (multiplayer == true)
                    {
                        return this.multiplayerModeCooldown;
                    }

                    switch (complexity)
                    {
                        case AIComplexity.Easy: return this.easyModeCooldown;
                        case AIComplexity.Normal: return this.normalModeCooldown;
                        case AIComplexity.Hard: return this.hardModeCooldown;
                        case AIComplexity.Expert: return this.expertModeCooldown;
                        default: return this.easyModeCooldown;
                    }
                }
            }
            
            [Serializable]
            public class SplineRouteInfo
            {
                [Serializable]
                public class SplinePointInfo
                {
                    public Vector2 position;
                    public Offset offset;
                    public ZoneType zoneFlags;
                    public float slowdownCoefficient;
                }

                [Serializable]
                public class CoverageByTower
                {
                    public int pointIndex;
                    public float[] distances;
                }

                public int pointFromId;
                public int pointToId;
                public bool isDone;
                public List<SplinePointInfo> points = new List<SplinePointInfo>();
                /// <summary>
                /// Stored, trimmed form of tower coverage; GetTowersCoverage turns it back into
                /// 11-entry arrays.
                /// </summary>
                public List<CoverageByTower> towersCoverage = new List<CoverageByTower>();

                /// <summary>
                /// Replaces the stored coverage. For each tower point, leading entries that are
                /// zero or negative are cut off and the rest is kept, so [0, -1, 4, 0, 6] becomes
                /// [4, 0, 6]; later non-positive values stay. If no entry is positive, distances is
                /// set to null but the point is still recorded.
                /// </summary>
                public void SetTowersCoverage(Dictionary<int, float[]> coverage)
                {
                    this.towersCoverage = new List<CoverageByTower>();
                    foreach (var keyValue in coverage)
                    {
                        var info = new CoverageByTower();
                        info.pointIndex = keyValue.Key;
                        int firstValidIndex = -1;
                        for (int z = 0; z < keyValue.Value.Length; z++)
                        {
                            if (keyValue.Value[z] <= 0)
                            {
                                continue;
                            }
                            firstValidIndex = z;
                            break;
                        }
                        if (firstValidIndex == -1)
                        {
                            info.distances = null;
                            this.towersCoverage.Add(info);
                            continue;
                        }

                        info.distances = new float[keyValue.Value.Length - firstValidIndex];
                        System.Array.Copy(keyValue.Value, firstValidIndex, info.distances, 0, keyValue.Value.Length - firstValidIndex);
                        this.towersCoverage.Add(info);
                    }
                }
                
                /// <summary>
                /// Rebuilds the dictionary with fixed 11-entry arrays, right-aligning each stored
                /// list and zero-filling the front: stored [4, 0, 6] becomes eight zeros followed
                /// by 4, 0, 6. Null or empty distances give all zeros. Cut leading values come back
                /// as zero, so a negative one is not restored. A stored list longer than 11 makes
                /// Array.Copy throw, and a repeated pointIndex keeps its last entry.
                /// </summary>
                public Dictionary<int, float[]> GetTowersCoverage()
                {
                    var result = new Dictionary<int, float[]>();
                    for (int i = 0; i < this.towersCoverage.Count; i++)
                    {
                        var item = this.towersCoverage[i];
                        var distances = new float[11];
                        if (item.distances != null && item.distances.Length > 0)
                        {
                            System.Array.Copy(item.distances, 0, distances, 11 - item.distances.Length, item.distances.Length);
                        }
                        result[item.pointIndex] = distances;
                    }

                    return result;
                }
            }

            [Serializable]
            public class PlayerInfo
            {
                public Database.PlayerInfo player;
                public Team team;
                public bool botOnly;
                public RaceInfo race;
                public HeroInfo hero;
                public UICorner uiCorner;
                
                [HeaderAttribute("AI")]
                public Map.MapPlayersModule.PlayerComplexityInfo easyComplexityInfo;
                public Map.MapPlayersModule.PlayerComplexityInfo normalComplexityInfo;
                public Map.MapPlayersModule.PlayerComplexityInfo hardComplexityInfo;
                public Map.MapPlayersModule.PlayerComplexityInfo expertComplexityInfo;
            }

            [Serializable]
            public class CampaignInfo
            {
                public HeroInfo[] allHeroes;
                public HeroInfo[] availableHeroes;
            }

            public int id;
            public LocalizationKey title;
            public Tutorial tutorial;
            public CampaignInfo campaign;
            public BotInfo bot;
            public int gameVersion = 1;
            public Audio audio = new Audio();
            public Preferences preferences = new Preferences();
            public List<SplineRouteInfo> routes = new List<SplineRouteInfo>();
            public List<ObstacleInfo> obstacles = new List<ObstacleInfo>();
            public List<PointInfo> points = new List<PointInfo>();
            public List<DestructibleObjectInfo> destructibleObjects = new List<DestructibleObjectInfo>();
            public List<GrassPointInfo> grassPoints = new List<GrassPointInfo>();
            public List<SpecialInfo> specials = new List<SpecialInfo>();
            public List<PlayerInfo> players = new List<PlayerInfo>();
            public List<ZoneInfo> zones = new List<ZoneInfo>();
            public TimeMod timeMod = new TimeMod();

            [HeaderAttribute("Editor")]
            public int erodeIterations = 10;
            public int nodeSize = 5;

            /// <summary>
            /// Replaces audio, preferences and the listed collections with fresh empty instances,
            /// dropping whatever they held.
            /// </summary>
            public void Init()
            {
                this.audio = new Audio();
                this.preferences = new Preferences();
                this.routes = new List<SplineRouteInfo>();
                this.obstacles = new List<ObstacleInfo>();
                this.points = new List<PointInfo>();
                this.destructibleObjects = new List<DestructibleObjectInfo>();
                this.grassPoints = new List<GrassPointInfo>();
                this.specials = new List<SpecialInfo>();
                this.players = new List<PlayerInfo>();
            }

            /// <summary>
            /// Returns the first player whose player entry has the given color, or null when none
            /// matches.
            /// </summary>
            public PlayerInfo GetPlayerByColor(RaceInfo.PlayerColor color)
            {
                return this.players.FirstOrDefault(p => (p.player.color == color));
            }
        }

        public enum Team : byte
        {
            None = 0,
            Team1 = 1,
            Team2 = 2,
            Team3 = 3,
            Team4 = 4,
        }

        public enum ZoneType : byte
        {
            None = 0,
            BlindZone = 1,
        }

        /// <summary>
        /// Flags enum in which Any is the union of FFA and COOP.
        /// </summary>
        [FlagsAttribute]
        public enum Mode : byte
        {
            FFA = 1,
            COOP = 2,
            Any = 3
        }

        public enum UICorner : byte
        {
            Auto,
            LeftTop,
            LeftBottom,
            RightTop,
            RightBottom,
        }
    
		/// <summary>
		/// Map whose points and players this map builds on. When it is null, every read and write
		/// below uses this map's own data.
		/// </summary>
		public MapInfo overrideMap;
        public Data data = new Data();

        public void Init()
        {
            this.data.Init();
        }

        /// <summary>
        /// Appends to the local list only. With an override map set, the new point shows up in
        /// GetPoints only if its position equals one of the override map's points.
        /// </summary>
        public void AddPoint(Data.PointInfo pointInfo)
        {
            this.data.points.Add(pointInfo);
        }
        
        /// <summary>
        /// With an override map, the index refers to the merged list from GetPoints, and the write
        /// goes to the local point matched there by position. Returns
        /// false when the merged point has no local copy at that position.
        /// </summary>
        public bool SetPointPosition(int index, Vector2 position)
        {
            if (this.overrideMap != null)
            {
                var point = this.GetPoints()[index];
                // Looks for a local point at the same position. When one exists, GetPoints has
                // already returned that local instance, so the write below changes local data and
                // not the override map.
                bool isOriginPoint = this.data.points.Any(x => x.data.position == point.data.position);
                if (isOriginPoint == true)
                {
                    point.data.position = position;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // Without an override, the index goes straight into the local list and throws
                // ArgumentOutOfRangeException when out of range.
                this.data.points[index].data.position = position;
            }

            return true;
        }
        
        public bool RemovePointAt(int index)
        {
            if (this.overrideMap != null)
            {
                // The merged index can be out of range too and will then throw.
                var point = this.GetPoints()[index];
                bool isOriginPoint = this.data.points.Any(x => x.data.position == point.data.position);
                if (isOriginPoint == true)
                {
                    // Removes every local point at that position, duplicates included. The merged
                    // list keeps its length, since the override map's point at that index shows
                    // through again on the next GetPoints.
                    this.data.points.RemoveAll(x => x.data.position == point.data.position);
                }
                else
                {
                    return false;
                }
            }
            else
            {
                this.data.points.RemoveAt(index);
            }

            return true;
        }
        
        /// <summary>
        /// Builds the merged list by walking the override map's own GetPoints, which merges in turn
        /// if that map has an override. Example: override points at A and B with local points at B
        /// and C give [override A, local B], and C is left out. Each such call returns a new list.
        /// </summary>
        public List<Data.PointInfo> GetPoints()
        {
            if (this.overrideMap != null)
            {
                var originPoints = new List<Data.PointInfo>();
                originPoints = this.overrideMap.GetPoints();

                var resultPoints = new List<Data.PointInfo>();
                for (int i = 0; i < originPoints.Count; i++)
                {
                    var originPoint = originPoints[i];
                    var found = this.data.points.FirstOrDefault(x => x.data.position == originPoint.data.position);
                    if (found != null)
                    {
                        resultPoints.Add(found);
                    }
                    else
                    {
                        resultPoints.Add(originPoint);
                    }
                }
                return resultPoints;
            }

            // Returns the live local list, so changes made to it change the map.
            return this.data.points;
        }

        public List<Data.PlayerInfo> GetPlayers()
        {
            if (this.overrideMap != null)
            {
                // Local players are ignored whenever an override map is set.
                return this.overrideMap.GetPlayers();
            }

            return this.data.players;
        }
    }
}
