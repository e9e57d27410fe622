/*
 * Runs the tick clock and rollback for a battle by pairing an events history with a snapshot
 * history. UpdateTicks derives the target tick from synced time since game start. When an event
 * has arrived for a tick already simulated, it loads the snapshot StatesHistory finds for that
 * tick and invalidates later snapshots. The caller then simulates from sourceTick up to
 * targetTick. BeginTick stores periodic snapshots in multiplayer or replays and then plays the
 * events for the tick. Replay loading and byte deserialization feed packages into the events
 * history.
 */
using MW2.UI.Gameplay.Gameplay;
using System;
using System.Linq;
using MW2.Managers;
using MW2.Managers.Multiplayer;
using MW2.Managers.Network;
using MW2.Managers.Replays;
using MW2.ServerApi;
using UnityEngine;

namespace MW2.Gameplay.Modules.Network
{
    [Serializable]
    public class Module : ModuleBase
    {
        /// <summary>
        /// The float is 0.033 s, while the integer millisecond value is 1000/30, which truncates to
        /// 33.
        /// </summary>
        public const float ONE_TICK_TIME = 0.033f;
        public const long ONE_TICK_TIME_MS = 1000 / 30;

        /// <summary>
        /// With a period of 10, a depth of 600 ticks gives 60 snapshot entries.
        /// </summary>
        public const int STATE_HISTORY_DEPTH_TICKS = 600;
        public const int STATE_HISTORY_DOUBLE_DEPTH_TICKS = 1200;
        public const long STATE_HISTORY_UPDATE_PERIOD = 10; // Once in 10 ticks
        public const long STATE_HISTORY_ENTRIES_COUNT = (STATE_HISTORY_DEPTH_TICKS / STATE_HISTORY_UPDATE_PERIOD);

        public const long END_REPLAY_WAIT_DURATION = 151; // 5 seconds

        /// <summary>
        /// Replays spread their snapshots so that about this many cover the whole replay.
        /// </summary>
        public const int STATE_HISTORY_MAX_REPLAY_COUNT = 40;

        private readonly StatesHistory statesHistory;
        private readonly EventsHistory eventsHistory;

        /// <summary>
        /// Prevents storing a snapshot twice for one tick. It is moved back on a rewind so later
        /// snapshots are stored again.
        /// </summary>
        private long lastSavedStateTick = -1;

        private long stateHistoryUpdatePeriod = STATE_HISTORY_UPDATE_PERIOD;


        public string tmpTab = string.Empty;

        public Module(Battle battle, MW2.UI.Gameplay.Gameplay.GameplayComponent root)
            : base(battle, root)
        {
            statesHistory = new StatesHistory(STATE_HISTORY_ENTRIES_COUNT);
            eventsHistory = new EventsHistory();
        }

        public float GetTickTime()
        {
            return ONE_TICK_TIME;
        }

        public long GetTickTimeMs()
        {
            return ONE_TICK_TIME_MS;
        }

        public static float GetTimeFromTick(long tick)
        {
            return tick*ONE_TICK_TIME;
        }

        /// <summary>
        /// GetStateHash reports a found tick only if it is newer than the last one reported.
        /// Example: found 100, then 100 again, gives false the second time.
        /// </summary>
        private long lastFoundTick = -1;

        public bool isRestoring { get; private set; }

        public bool GetStateHash(long tick, out int hash, out long foundTick)
        {
            var result = statesHistory.GetStateHash(tick, out hash, out foundTick);
            if (result == false) return false;
            if (foundTick <= lastFoundTick)
            {
                return false;
            }
            else
            {
                lastFoundTick = foundTick;
                return true;
            }
        }

        // Compute new tick from time and rewind if needed
        public void UpdateTicks(long gameStartTime, long tick, out long sourceTick, out long targetTick, bool noRestore)
        {
            long timeFromStart = 0;
            var t = GetCurrentTime();
            timeFromStart = t - gameStartTime;
            // Example: 1000 ms since start divided by 33 gives target tick 30.
            targetTick = (int)(timeFromStart / ONE_TICK_TIME_MS);

            // Consumes the pending oldest event tick on every call.
            var hasEvent = eventsHistory.GetAndResetOldestTick(tick);
            // No rollback when it is disabled, nothing is pending, or the event is not in the
            // past.
            if (noRestore || hasEvent == EventsHistory.INVALID_TICK || hasEvent >= tick)
            {
                sourceTick = tick;
                isRestoring = false;
                return;
            }

            BattleState state;
            statesHistory.FindClosestEntry(hasEvent, out state, out sourceTick);

            if (state == null)
            {
                // Without a snapshot, both ticks are the current one, so nothing is simulated on
                // this call. The pending request was already consumed above.
                sourceTick = tick;
                targetTick = tick;
                return;
            }

            // Later snapshots are dropped and the save mark moves back, so BeginTick stores fresh
            // snapshots while re-simulating.
            statesHistory.InvalidateEntriesAfterTick(sourceTick);
            lastSavedStateTick = sourceTick;

            isRestoring = true;

            var currentState = Battle.current.currentState;
            // The snapshot is loaded into the live state, then RestoreState applies it to the
            // battle.
            currentState.CopyFrom(state);
            currentState.RestoreState(Battle.current);
        }

        public void SetOldestEventTick(long tick)
        {
            eventsHistory.SetOldestEventTick(tick);
        }

        public long GetOldestEntryTick()
        {
            return statesHistory.GetOldestEntryTick();
        }

        public long GetOldestEventTick()
        {
            return eventsHistory.GetOldestEventTick();
        }

        public long GetMaxEventTick()
        {
            return eventsHistory.GetNewestTick();
        }

        public long GetMaxReplayTick()
        {
            return GetMaxEventTick() + END_REPLAY_WAIT_DURATION;
        }

        public void RewindTo(long tick)
        {
            long foundTick;
            BattleState state;
            if (!statesHistory.FindClosestEntry(tick, out state, out foundTick)) return;

            // Measured from the requested tick, not the found one. Example: at 300 rewinding to
            // 100, delta is 200, gameStartTime grows by 6600 ms, and the time-derived target in
            // UpdateTicks drops by about 200 ticks.
            var delta = Battle.current.GetTick() - tick;

            Battle.current.SetTick(foundTick);
            Battle.current.gameStartTime += delta * ONE_TICK_TIME_MS;

            var currentState = Battle.current.currentState;
            currentState.CopyFrom(state);
            currentState.RestoreState(Battle.current);
        }

        public long GetCurrentTime()
        {
            var syncClient = NetworkManager.instance.timeSyncClient;
            // Uses server time once the sync client is synchronized, and local time before that.
            return syncClient.IsSynchronized() ? syncClient.GetServerTime() : syncClient.GetLocalTime();
        }

        public void SetLoaded(BattleState state)
        {
            // The loaded state becomes the tick 0 snapshot.
            statesHistory.Store(0, state);
            lastSavedStateTick = 0;
        }

        public void ClearHistory()
        {
            statesHistory.Clear();
        }

        public void BeginTick(long tick, BattleState state)
        {
            state.tick = tick;

            if (Battle.current == null) return;

            // Snapshots are saved once per period (and at a replay's last tick, where its end
            // rewinds to) and never twice for one tick; in single player (not a replay) only the
            // save mark moves.
            if (tick > lastSavedStateTick && (tick % stateHistoryUpdatePeriod == 0 || battle.HasMode(Battle.Mode.Replay) && tick == GetMaxReplayTick()))
            {
                if (Battle.current.parameters.common.isMultiplayer || Battle.current.HasMode(Battle.Mode.Replay))
                {
                    var overwritedTick = statesHistory.Store(tick, state);
                    // Reports which tick's entry the store overwrote.
                    Battle.current.SetLastOverwritedHistoryTick(overwritedTick);
                }
                lastSavedStateTick = tick;
            }

            // The snapshot is taken before this tick's events are played. Restoring it and
            // replaying the tick therefore reproduces the same result.
            if (battle.status == Battle.Status.Started)
            {
                eventsHistory.PlayEventsForTick(tick);
            }
        }

        public void SetupStateHistoryUpdatePeriodForReplay()
        {
            // Example: a max replay tick of 9151 gives 228; 300 gives 7, which is raised to 10.
            var period = GetMaxReplayTick() / STATE_HISTORY_MAX_REPLAY_COUNT;

            stateHistoryUpdatePeriod = period <= STATE_HISTORY_UPDATE_PERIOD ? STATE_HISTORY_UPDATE_PERIOD : period;
        }

        public void LoadHistory(HistoryListTO.HistoryItem historyItem, System.Action callback)
        {
            var storage = ReplaysManager.GetStorage(historyItem.storageType);
            if (storage != null)
            {
                // The callback runs only after every package has been added. A missing storage or
                // a null result does not invoke it.
                storage.LoadReplayPackages(historyItem.matchId, (packages) =>
                {
                    if (packages == null)
                    {
                        ShowLoadHistoryError(historyItem.matchId);
                        return;
                    }

                    for (var i = 0; i < packages.Length; i++)
                        AddNetworkPackage(packages[i]);

                    callback();
                });
            }
            else
            {
                ShowLoadHistoryError(historyItem.matchId);
            }
        }

        private void ShowLoadHistoryError(long matchId)
        {
        }

        public void AddNetworkPackage(NetworkPackage package, bool isLocal = false)
        {
            eventsHistory.Add(package, isLocal);
        }

        public void DiscardUntilActualTicks(long tick)
        {
            eventsHistory.DiscardUntilActualTicks(tick);
        }

        public void Clear()
        {
            eventsHistory.DiscardAll();
        }

        public void DumpEventsHistory()
        {
            eventsHistory.DumpEventsHistory();
        }

        public void DumpStatesHistory()
        {
            statesHistory.DumpStatesHistory();
        }

        public byte[] SerializeAllNetworkPackages(int playerIndex = -1)
        {
            return eventsHistory.PackAllPackages(playerIndex);
        }

        public void DeserializeAllNetworkPackages(byte[] bytes)
        {
            eventsHistory.UnpackAllPackages(bytes);
        }

        public override void OnUnload(System.Action callback)
        {
            // Both histories are emptied so nothing carries into the next battle.
            eventsHistory.DiscardAll();
            statesHistory.DiscardAll();

            base.OnUnload(callback);
        }

        public void DiscardEventsFromTick(long tick)
        {
            eventsHistory.DiscardEventsFromTick(tick);
        }

        public void DiscardAllEvents()
        {
            eventsHistory.DiscardAll();
        }
    }
}
