/*
 * Keeps an array of map descriptions fetched from the database, answers lookups by id, random
 * picks and matchmaking map lists from it, and loads maps with a cache. LoadMap stores finished
 * maps in a dictionary keyed by map id plus AI complexity, and queues callbacks from repeated
 * requests made while that key is still loading. UnloadMap removes every complexity key for a map.
 * The array stays null until InitializeLate runs, so the static helpers, which read it through
 * instance, depend on that call having happened. GetPlayerGroups splits connected players into one
 * group per player for FFA, or into shared team groups for COOP.
 */
using Assets.Scripts.ProfilerTools;
using JetBrains.Annotations;
using MW2.Database;
using MW2.Database.Managers;
using MW2.Gameplay;
using MW2.Managers.SocialPlatforms;
using MW2.User;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI.Windows.Plugins.Localization;
using Map = MW2.Database.Map;
using Matching = MW2.Managers.Multiplayer.MultiplayerManager.Matching;

namespace MW2.Managers
{
    [UsedImplicitly]
    public class MapsManager : BaseManager<MapsManager>
    {
        public MapBaseInfo[] maps;

        /// <summary>
        /// Maps whose load has completed, keyed by GetKey(mapId, complexity), so one map id can
        /// have a separate entry for each complexity.
        /// </summary>
        private Dictionary<long, MapBaseInfo> loaded = new Dictionary<long, MapBaseInfo>();
        /// <summary>
        /// Keys whose load has started but not finished, each with the callbacks to run once it
        /// finishes; an entry is removed just before its callbacks are invoked.
        /// </summary>
        private Dictionary<long, List<Action<MapBaseInfo>>> loading = new Dictionary<long, List<Action<MapBaseInfo>>>();

        public MapsManager()
        {
        }

        [CoroutineMethod(true)]
        public override IEnumerator InitializeLate(Action callback)
        {
            GameProfiler.BeginWatch("MapsManager DatabaseManager.GetFiltered", false);
            // Replaces the whole array; every lookup, random pick and matching list reads whatever
            // array is current.
            maps = DatabaseManager.GetFiltered<MapBaseInfo>(null);
            GameProfiler.BeginWatch("MapsManager profile.AddCallback", false);
            IPlatform platform = SocialUtils.GetActive();
            ILocalProfile profile = platform.GetLocalProfile(0);
            ((IProfile)profile).AddCallback(CallbackEventType.TestVariantChanged, new Action<IProfile>(OnTestVariantChanged));
            return base.InitializeLate(callback);
        }

        private void OnTestVariantChanged(IProfile profile)
        {
            maps = DatabaseManager.GetFiltered<MapBaseInfo>(null);
        }

        public bool IsExists(int mapId)
        {
            return maps.Any(info => info.mapId == mapId);
        }

        public static LocalizationKey GetMapName(long id)
        {
            LocalizationKey result = default(LocalizationKey);
            // Returns the default LocalizationKey when no map has this id.
            MapBaseInfo map = instance.maps.FirstOrDefault((MapBaseInfo mapInfo) => mapInfo.mapId == id);
            if(map != null)
            {
                result = map.title;
            }
            return result;
        }

        public static Matching.Parameters.Map[] GetMapsForMatching()
        {
            MapBaseInfo[] maps = instance.maps;

            // Outside a custom game room, only maps passing the awards filter are offered for
            // matching; inside a room the full array is used.
            if (!CustomGameManager.IsInRoom())
            {
                maps = AwardsUtilities.FilterByAwards(maps);
            }

            var mapsList = new List<Matching.Parameters.Map>();

            for (var i = 0; i < maps.Length; ++i)
            {
                var mapInfo = maps[i];

                // Maps that are not flagged for multiplayer are never offered for matching.
                if (!mapInfo.preferences.multiplayer)
                    continue;

                Matching.Parameters.Map map = new Matching.Parameters.Map
                {
                    id = mapInfo.mapId
                };

                mapsList.Add(map);
            }
            return mapsList.ToArray();
        }

        public static Matching.Parameters.Map[] GetMapsForMatching(int players)
        {
            MapBaseInfo[] maps = instance.maps;

            if (!CustomGameManager.IsInRoom())
            {
                maps = AwardsUtilities.FilterByAwards(maps);
            }

            // Same filtering as the parameterless overload, but a map must also have exactly this
            // many players.
            return maps.Where(x => x.preferences.multiplayer && x.GetPlayers().Count == players).Select(x => new Matching.Parameters.Map
            {
                id = x.mapId
            }).ToArray();
        }

        public static Matching.Parameters.Map[] GetMapsForMatching(int players, Map.Mode mode)
        {
            MapBaseInfo[] maps = instance.maps;

            if (!CustomGameManager.IsInRoom())
            {
                maps = AwardsUtilities.FilterByAwards(maps);
            }

            // Adds the requirement that the map supports the given mode on top of the player-count
            // filter.
            return maps.Where(x => x.preferences.multiplayer && x.GetPlayers().Count == players && x.preferences.HasMode(mode) == true).Select(x => new Matching.Parameters.Map
            {
                id = x.mapId
            }).ToArray();
        }

        public static ConnectedGroup GetPlayersConnectedGroup(MapBaseInfo mapInfo, Map.Mode mode)
        {
            return new ConnectedGroup(mapInfo, mode);
        }

        public static void GetPlayerGroups(Map.Mode mode, List<Matching.Result.PlayerConnectionInfo> connectedPlayersInfo, List<PlayersGroup> outGroups)
        {
            // Any mode other than FFA or COOP is grouped as FFA.
            if (mode != Map.Mode.FFA && mode != Map.Mode.COOP)
            {
                mode = Map.Mode.FFA;
            }

            if (mode == Map.Mode.FFA)
            {
                // FFA: each entry, null included, becomes a group of its own.
                for (int i = 0, max = connectedPlayersInfo.Count; i < max; i++)
                {
                    var playerInfo = connectedPlayersInfo[i];

                    outGroups.Add(new PlayersGroup(playerInfo));
                }
            }
            else if (mode == Map.Mode.COOP)
            {
                for (int i = 0, max = connectedPlayersInfo.Count; i < max; i++)
                {
                    var playerInfo = connectedPlayersInfo[i];

                    // COOP: a player joins the first group, including any already in outGroups
                    // before the call, whose nonzero team equals the player's team; team 0 or a
                    // null entry always starts a new group.
                    var group = playerInfo == null ? null : outGroups.FirstOrDefault(g => g.team != 0 && g.team == playerInfo.info.team);

                    if (group != null)
                    {
                        group.Add(playerInfo);
                    }
                    else
                    {
                        outGroups.Add(new PlayersGroup(playerInfo));
                    }
                }
            }
        }

        /// <summary>
        /// Walks players in the order GetList returns them and yields the first match's player, or
        /// null if none match; a null predicate matches the first entry.
        /// </summary>
        public PlayerInfo GetPlayerFirst(MapBaseInfo map, Func<Map.MapPlayersModule.PlayerInfo, bool> predicate = null)
        {
            List<Map.MapPlayersModule.PlayerInfo> playerInfos = map.players.GetList();
            foreach (Map.MapPlayersModule.PlayerInfo playerInfo in playerInfos)
            {
                if(predicate == null || predicate(playerInfo))
                {
                    return playerInfo.player;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns all matching players in list order; an empty array when none match.
        /// </summary>
        public PlayerInfo[] GetPlayers(MapBaseInfo map, Func<Map.MapPlayersModule.PlayerInfo, bool> predicate = null)
        {
            List<Map.MapPlayersModule.PlayerInfo> playerInfos = map.players.GetList();
            List<PlayerInfo> filteredList = new List<PlayerInfo>();
            foreach (Map.MapPlayersModule.PlayerInfo playerInfo in playerInfos)
            {
                if (predicate == null || predicate(playerInfo))
                {
                    filteredList.Add(playerInfo.player);
                }
            }
            return filteredList.ToArray();
        }

        /// <summary>
        /// OnUnload runs first, then the cache entries for all five complexity values are removed,
        /// since LoadMap may have cached the map under any of them. Keys still present in loading
        /// are left untouched.
        /// </summary>
        public void UnloadMap(MapBaseInfo mapInfo, bool isEditor)
        {
            mapInfo.OnUnload(isEditor);

            long key = GetKey(mapInfo.mapId, AIComplexity.Any);
            this.loaded.Remove(key);

            key = GetKey(mapInfo.mapId, AIComplexity.Easy);
            this.loaded.Remove(key);

            key = GetKey(mapInfo.mapId, AIComplexity.Normal);
            this.loaded.Remove(key);

            key = GetKey(mapInfo.mapId, AIComplexity.Hard);
            this.loaded.Remove(key);

            key = GetKey(mapInfo.mapId, AIComplexity.Expert);
            this.loaded.Remove(key);
        }

        public MapBaseInfo GetMap(int id)
        {
            return this.maps.FirstOrDefault((MapBaseInfo mapInfo) => mapInfo.mapId == id);
        }

        /// <summary>
        /// Packs the id into the high 32 bits and the complexity into the low 32. Example: id 5
        /// with complexity value 2 gives 5 &lt;&lt; 32 | 2 = 21474836482. Casting through uint
        /// keeps the complexity from sign-extending into the id bits.
        /// </summary>
        private long GetKey(int id, AIComplexity complexity)
        {
            long aiComplexityKey = (uint)complexity;
            long key = (long)id << 32 | aiComplexityKey;
            return key;
        }
        
        [CoroutineMethod(false, false)]
        public MapBaseInfo LoadMap(int id, Action<MapBaseInfo> callback = null, Action onFailed = null, AIComplexity complexity = AIComplexity.Any, Battle.Mode mode = Battle.Mode.Default)
        {
            long loadedKey = GetKey(id, complexity);
            MapBaseInfo mapAlreadyLoaded;
            // Cache hit: the callback runs synchronously and the cached map is returned.
            if(this.loaded.TryGetValue(loadedKey, out mapAlreadyLoaded))
            {
                if(callback != null)
                {
                    callback(mapAlreadyLoaded);
                }
                return mapAlreadyLoaded;
            }
            MapBaseInfo map = this.maps.FirstOrDefault((MapBaseInfo mapInfo) => mapInfo.mapId == id);
            // Unknown id: onFailed runs and null is returned; the callback is never invoked.
            if(map == null)
            {
                if(onFailed != null)
                {
                    onFailed();
                }
                return map;
            }
            List<Action<MapBaseInfo>> callbacks;
            // A load for this key is in progress: the callback is queued and the base map is
            // returned, not its complexity variant.
            if(this.loading.TryGetValue(loadedKey, out callbacks))
            {
                if(callback != null)
                {
                    callbacks.Add(callback);
                }
                return map;
            }
            // For a specific complexity, the variant returned by GetByComplexity is what gets
            // loaded and cached.
            if(complexity != AIComplexity.Any)
            {
                map = map.GetByComplexity(complexity);
            }
            // Registering the key before OnLoad runs makes any request for this key during the
            // load queue behind this one instead of starting a second load. A null first callback
            // is stored and skipped later.
            this.loading.Add(loadedKey, new List<Action<MapBaseInfo>>
            {
                callback
            });
            map.OnLoad(delegate
            {
                map.OnLoadLate(mode);
                // The map is cached before callbacks run, so a callback that calls LoadMap for the
                // same key takes the cache-hit path.
                this.loaded.Add(loadedKey, map);
                if (this.loading.ContainsKey(loadedKey))
                {
                    List<Action<MapBaseInfo>> pendingCallbacks = this.loading[loadedKey];
                    // The pending list is removed before any callback is invoked; a later LoadMap
                    // for this key then finds the cache entry instead of appending to a list that
                    // has already been drained.
                    this.loading.Remove(loadedKey);
                    if (pendingCallbacks != null)
                    {
                        for (int i = 0; i < pendingCallbacks.Count; i++)
                        {
                            if (pendingCallbacks[i] != null)
                            {
                                pendingCallbacks[i](map);
                            }
                        }
                    }
                }
            }, mode);
            // Returns without waiting for OnLoad's completion, so a caller that needs a loaded map
            // should rely on the callback.
            return map;
        }

        public MapBaseInfo[] GetMaps(Func<MapBaseInfo, bool> predicate = null)
        {
            return (from map in this.maps
                    where predicate == null || predicate(map)
                    select map).ToArray<MapBaseInfo>();
        }

        public void GetMaps(Action<MapBaseInfo[]> callback, Func<MapBaseInfo, bool> predicate = null)
        {
            // The callback runs synchronously with the filtered array.
            callback((from map in this.maps
                      where predicate == null || predicate(map)
                      select map).ToArray<MapBaseInfo>());
        }

        public int GetRandomMultiplayerMapId(Func<MapBaseInfo, bool> predicate = null)
        {
            // Restricts the pick to multiplayer maps, then applies the caller's predicate.
            return GetRandomMapId((MapBaseInfo map) => map.preferences.multiplayer && (predicate == null || predicate(map)));
        }

        public int GetRandomMapId(Func<MapBaseInfo, bool> predicate = null)
        {
            // Picks a random index, then walks the array remembering the latest matching id. It
            // returns the last match at or before that index, or the first match after it if none
            // came earlier. Example: matches at indices 1 and 4 with targetId 3 return index 1's
            // id; with targetId 0 they also return index 1's id.
            int targetId = UnityEngine.Random.Range(0, this.maps.Length);
            int setId = 0;
            for (int count = 0; count < this.maps.Length; count++)
            {
                MapBaseInfo mapInfo = this.maps[count];
                if (predicate == null || predicate(mapInfo))
                {
                    setId = mapInfo.mapId;
                }
                // Requiring setId > 0 means a matching map with id 0 or below is never returned.
                // When nothing qualifies, or the array is empty, the method returns 0.
                if (count >= targetId && setId > 0)
                {
                    return setId;
                }
            }
            return 0;
        }
    }
}
