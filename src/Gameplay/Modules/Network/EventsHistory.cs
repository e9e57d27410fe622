/*
 * Keeps network packages ordered by RPCHeader in a C5 TreeDictionary, together with the newest and
 * oldest tick among tracked non-local arrivals. The oldest tick is a pending rewind request,
 * consumed by GetAndResetOldestTick. PlayEventsForTick calls the packages for one tick in key
 * order. Discard methods trim the history by tick, and Pack/Unpack move the whole set as bytes.
 */
using C5;
using MW2.Managers.Multiplayer;
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace MW2.Gameplay.Modules.Network
{
    public class EventsHistory
    {
        /// <summary>
        /// Means no pending rewind. Using long.MaxValue lets Math.Min take any real tick over it.
        /// </summary>
        public const long INVALID_TICK = long.MaxValue;
        /// <summary>
        /// With a value of 1 the modulo check in GetAndResetOldestTick always passes.
        /// </summary>
        public const long OLDEST_TICK_THRESHOLD = 1;

        private long newestTick = 0;

        private readonly TreeDictionary<RPCHeader, NetworkPackage> events = new TreeDictionary<RPCHeader, NetworkPackage>();

        private long oldestTick = INVALID_TICK;

        /// <summary>
        /// A reused key whose tick is set before each range removal; its other two fields stay 0.
        /// C5's RemoveRangeFrom removes keys at or above it, and RemoveRangeTo removes keys below
        /// it, in the header's order.
        /// </summary>
        private readonly RPCHeader maxKeyToDiscard = new RPCHeader(0, 0, 0);

        public void Add(NetworkPackage package, bool isLocal = false)
        {
            // A duplicate header is ignored: the first package stays and tick tracking is skipped.
            if (events.Contains(package.header)) return;
             
            events.Add(package.header, package);
            
            // Local packages are stored but do not move the tick bounds, so they never request a
            // rewind.
            if (isLocal) return;

            if (Battle.current != null && Battle.current.isOffline)
            {
                var entryTick = Battle.current.network.GetOldestEntryTick();
                // Offline, a package older than the oldest stored state is kept but not tracked.
                if (package.header.tick < entryTick)
                {
                    return;
                }
            }
              
            oldestTick = System.Math.Min(oldestTick, package.header.tick);
            newestTick = System.Math.Max(newestTick, package.header.tick);
        }

        public byte[] PackAllPackages(int playerIndex = -1)
        {
            NetworkPackageRawData block = new NetworkPackageRawData();
            // A negative playerIndex packs every package; otherwise only that player's.
            block.networkPackges = playerIndex >= 0 ? events.Values.Where(x => x.header.playerIndex == playerIndex).ToArray() : events.Values.ToArray();

            return block.Pack();
        }

        public void UnpackAllPackages(byte[] data)
        {
            var block = new NetworkPackageRawData();
            block.Unpack(data);

            // Clears the events but not the tick bounds. Each re-added package updates those
            // bounds because it is not passed as local.
            events.Clear();

            var eventsCount = block.networkPackges.Length;
            for (var i = 0; i < eventsCount; i++)
            {
                var networkPackge = block.networkPackges[i];
                networkPackge.parameters = NetworkRPC.ExtractParametrs(networkPackge.parameters);

                Add(block.networkPackges[i]);
            }
        }
 
        public long GetNewestTick()
        {
            return newestTick;
        }

        public long GetOldestEventTick()
        {
            // Returns -1 when nothing is pending.
            return oldestTick == INVALID_TICK ? -1L : oldestTick;
        }

        public long GetAndResetOldestTick(long currentTick)
        {
            // Returns the pending tick and clears it, so each rewind request is handed out once.
            if (currentTick % OLDEST_TICK_THRESHOLD != 0) return INVALID_TICK;
            var tick = oldestTick;
            oldestTick = INVALID_TICK;

            return tick;
        }

        public void SetOldestEventTick(long tick)
        {
            // Only ever lowers the pending tick.
            if (oldestTick < tick) return;
            oldestTick = tick;
        }

        public void DiscardAll()
        {
            oldestTick = INVALID_TICK;
            newestTick = 0L;
            events.Clear();
        }

        public void DiscardUntilActualTicks(long tick)
        {
            
            // Keeps the last 1200 ticks. Example: tick 1500 discards keys below tick 300, and a
            // tick of 1200 or less discards nothing.
            if (tick <= 20 * 60)
            {
                return;
            }

            DiscardUntilTick(tick - 20 * 60);
        }

        public void DiscardEventsFromTick(long tick)
        {
            maxKeyToDiscard.tick = tick;
            events.RemoveRangeFrom(maxKeyToDiscard);
        }

        public void DiscardUntilTick(long tick)
        {
            maxKeyToDiscard.tick = tick;
            events.RemoveRangeTo(maxKeyToDiscard);
        }

        public void PlayEventsForTick(long tick)
        {
            // Covers the key range from tick up to tick + 1, exclusive of the upper bound, in
            // header order.
            var fromKey = new RPCHeader(tick, 0, 0);
            var toKey = new RPCHeader(tick + 1, 0, 0);

            var first = events.RangeFromTo(fromKey, toKey);
            foreach (var entry in first)
            {
                entry.Value.Call();
            }
        }

        public void DumpEventsHistory()
        {
            var eventsHistory = new StringBuilder();
            foreach (var entry in events)
            {
                eventsHistory.Append(entry.Value.ToString());
                eventsHistory.AppendLine();
            }

            // Written to a relative path, so the file lands in the process working directory and
            // overwrites any earlier dump.
            File.WriteAllText("EventsHistory.txt", eventsHistory.ToString());
        }
    }
}
