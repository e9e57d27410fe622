using System;
using MW2.Managers.Multiplayer;

namespace MW2.Managers.Network
{
    /// <summary>
    /// Sends a ping at most once per UPDATE_PERIOD and passes each reply to TimeSyncCore to
    /// estimate the server clock.
    /// </summary>
    public class TimeSyncClient
    {
        //update frequency(one update per second)
        private static readonly long UPDATE_PERIOD = 1000;
        private TimeSyncCore core;
        private long lastUpdateTime;
        public long lastResponseTime;
        //constructor
        public TimeSyncClient()
        {
            core = new TimeSyncCore();
            lastUpdateTime = 0;
        }

        //last known round trip time
        public long GetLastRTT()
        {
            return core.GetLastRTT();
        }

        public void Reset()
        {
            core.Reset();//reset normal state
            lastUpdateTime = 0;//set 'post-contruction' state
            lastResponseTime = 0;
        }

        private void SendRequest(long battleTick)
        {
            long clientNetworkTimeDivisibleByMillis = GetLocalTime();//simulated divisible by times
            MultiplayerManager.Ping(clientNetworkTimeDivisibleByMillis, battleTick, OnPingResult);
        }

        //callback related to request to connect to a server to get the server time
        private void OnPingResult(long oldClientTime, long serverTime)//notification of callback on response connection and server time
        {
            long clientNetworkTimeDivisibleByMillis = this.GetLocalTime();//cash medium time client 
            lastResponseTime = clientNetworkTimeDivisibleByMillis;
            core.AddMeasurement(oldClientTime, clientNetworkTimeDivisibleByMillis,
                          serverTime);
        }

        //whether there TImesync or not
        public bool IsSynchronized()
        {
            return core.IsSynchronized();
        }

        //get local time
        public long GetLocalTime()
        {
            return core.GetLocalTime();
        }

        //get server time
        public long GetServerTime()
        {
            return core.GetServerTime();
        }

        /**
         * Called by client at signifying begin of RTT changes. TimeSyncClient discards all old measurement on next receive.
         */
        public void RequestHistoryReset()
        {
            core.RequestHistoryReset();
        }

        /**
         * Used only for debugging purposes
         */
        public void DebugDumpState()
        {
            core.DebugDumpState();
        }

        //Get client-server ds style delta value in Milliseconds.
        public long GetClientToServerDelta()
        {
            return core.GetClientToServerDelta();
        }

        /** Must be called periodically to send timesync packets */
        public void Update()
        {
            if (!MultiplayerManager.IsConnected())
                return;
            MW2.Gameplay.Battle battle = MW2.Gameplay.Battle.current;
            long tick = 0;
            if (battle != null)
            {
                tick = battle.GetTick();
                // No pings while a battle is offline or after focus loss, so stale round trips do
                // not skew the estimate.
                if (battle.noInternet || battle.lastTickAfterFocusLost >= 0)
                    return;
            }

            long rightNow = GetLocalTime();
            // Strictly more than 1000 ms must pass, so at most one ping per second.
            if (rightNow - lastUpdateTime > UPDATE_PERIOD)
            {
                SendRequest(tick);
                lastUpdateTime = rightNow;
            }
        }

        //get response delay ping
        public long GetPingResponseDelay()
        {
            if (lastResponseTime == 0)
            {
                return 0;
            }
            // Time from the last reply to the last ping sent; e.g. sent at 5000 with the last
            // reply at 2000 gives 3000.
            return lastUpdateTime - lastResponseTime;
        }
        //debug long ping
        public void DebugLongPing()
        {
            // Fakes a reply 7800 ms older than the last ping, so GetPingResponseDelay returns
            // 7800.
            lastResponseTime = lastUpdateTime - 7800;
        }
    }

    /// <summary>
    /// Estimates the offset from local to server time as the average delta of the 10 lowest-RTT
    /// samples out of the last 100.
    /// </summary>
    public class TimeSyncCore
    {
        private const int SYNCHRONIZATION_HISTORY_SIZE = 100;
        private const uint BEST_HISTORY_ENTRIES_PHYSICS = 10;

        //internal storege backing the rtt and clock history
        private class HistoryEntry
        {
            public long delta;
            public long rtt;
        }
        //internal class to track the highest round-trip-times sooted in ascendinf order
        //store funcs: findpostion
        //             insert
        //risk:worst case complexity(linear)-o(s), Typically constant time o (1) operation
        private class HistoryEntriesSortedByRTT
        {

            HistoryEntry[] entries;
            int size;

            /**
             * Constructor.
             * @capacity - capacity
             */
            public HistoryEntriesSortedByRTT(uint capacity)
            {
                entries = new HistoryEntry[capacity];
                for (int i = 0; i < entries.Length; i++)
                {
                    entries[i] = new HistoryEntry();
                }
                size = 0;
            }//e onstructor end


            //bounds of RTT dataset 
            /**
             * Return highest RTT in dataset in Milliseconds.
             * @return highest RTT in dataset in Milliseconds.
             */
            public long GetHighestRTT()//return higest RTT in dataset millsecs ms
            {
                // Only valid with size of at least 1; the caller always inserts 100 entries first.
                return entries[size - 1].rtt;
            }//e GetHighestRTT end

            //get overall
            /**
             * Gets overall avarage delta.
             * @return arverage delta.
             */
            public long GetAverageDelta()
            {
                long res = 0;
                for (int i = 0; i < size; i++)
                {
                    res += entries[i].delta;
                }
                // Integer division truncates; size 0 would throw, but the caller always fills the
                // set first.
                return res / size;
            }

            //update the internal ordering of data from last roundtrip,may replace the highest RTT a datapoint
            /**
             * Updates the internal ordering of data from last roundtrip, may replace the highest rtt with a new datapoint.
             * Called very often.
             * @e-entry.
             */
            public void Update(HistoryEntry entry)//regular update ordering data from last roundtrip replace highest time with new datapoint
            {
                // Once full, an entry equal to the highest RTT still enters and pushes the last
                // one out.
                if (size < entries.Length || entry.rtt <= entries[size - 1].rtt)
                {
                    for (int i = 0; i < size; i++)
                    {
                        HistoryEntry data = entries[i];

                        if (entry.rtt <= data.rtt)
                        {
                            //entry with lower potenial shifted up
                            if (size < entries.Length)
                            {
                                size++;
                            }
                            // When full, size stays the same and the shift overwrites the last
                            // entry, dropping it.
                            for (int j = size - 1; j != i; --j)
                            {
                                entries[j] = entries[j - 1];
                            }
                            entries[i] = entry;
                            return;
                        }
                    }
                    //shifting small datapoint down
                    entries[size] = entry;
                    ++size;
                }
            }//e update end
        }

        private HistoryEntry[] history;
        private int historyCurrentIndex;
        private long clientToServerDelta;//absolute meidan tranmission ds i.e.  ServerTime = LocalTime + clientToServerDelta
        private long precision;//max roundtrip time
        private long lastReportedTime;
        private bool historyResetRequested;
        /**
         * reference start of epoch 1970.
         */
        public static readonly DateTime Jan1st1970 = new DateTime
            (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        //creates new instance of internal synchcore representation
        /**
         * Creates instance of internal syncore esentation.
         */
        public TimeSyncCore()
        {
            history = new HistoryEntry[SYNCHRONIZATION_HISTORY_SIZE];
            for (int i = 0; i < history.Length; i++)
            {
                history[i] = new HistoryEntry();
            }
            Reset();
        }

        //reste internal structure to initial state
        /**
         * Resets internal time structure to initial state.
         */
        public void Reset()
        {
            for (int i = 0; i < history.Length; i++)
            {
                history[i].delta = 0;
                history[i].rtt = 0;
            }
            historyCurrentIndex = -1;
            clientToServerDelta = 0;
            precision = -1;

            lastReportedTime = 0;
        }
        //Return last known Round Trip Time value
        /**
         * @return Last RTT in milliseconds.
         */
        public long GetLastRTT()
        {
            if (historyCurrentIndex >= 0)
            {
                return history[historyCurrentIndex].rtt;
            }
            return 0;
        }
        //adds datapoint to the synccore
        /**
         * Add new datapoint to synccore.
         * @param oldClientTime - client time when request datagram was sent
         * @param newClientTime - client time when response datagram was received
         * @param serverTime - server broadcast time taken from the reqest
         */
        public void AddMeasurement(long oldClientTime, long newClientTime,
                        long serverTime)
        {
            if (newClientTime < oldClientTime)
                return; // stray datapoint presently ignored
            // Assumes a symmetric path: the server time stamp is taken as being rtt/2 old. E.g.
            // sent at 1000, received at 1100, server 5000: rtt 100, server now 5050, delta 3950.
            long rtt = newClientTime - oldClientTime;
            long serverTimeThen = serverTime + rtt / 2;
            long delta = serverTimeThen - newClientTime;
            // The first sample, or one after a reset request, fills the whole history so the
            // sorted pass always sees 100 real entries.
            if (!historyResetRequested && precision != -1)
            {
                //update most recent history entries wrapping
                int nextIndex = (historyCurrentIndex + 1) % history.Length;
                HistoryEntry toUpdate = history[nextIndex];
                bool done = false;
                //One RoundTrip with precision may update the highest observed RTT (decreasing it further)
                if (toUpdate.rtt <= precision || rtt <= precision)
                {
                    done = true;
                }
                toUpdate.rtt = rtt;
                toUpdate.delta = delta;
                historyCurrentIndex = nextIndex;
                if (done)
                {
                    HistoryEntriesSortedByRTT lastDataSorted =
                        new HistoryEntriesSortedByRTT(BEST_HISTORY_ENTRIES_PHYSICS);

                    //older dataset to the right of the latest entry
                    for (int i = historyCurrentIndex + 1;
                         i < history.Length; i++)
                    {
                        HistoryEntry current = history[i];
                        //update last datapoints until done
                        lastDataSorted.Update(current);
                    }
                    //newer dataset to the left of the latest entry
                    for (int i = 0; i <= historyCurrentIndex; i++)
                    {
                        HistoryEntry current = history[i];
                        //update last datapoints until done
                        lastDataSorted.Update(current);
                    }

                    //new bound on precision, roundtrip time is lower than time calculated will be removed
                    long newPrecision = lastDataSorted.GetHighestRTT();
                    long newClientToServerDelta = lastDataSorted.
                    GetAverageDelta();

                    //apply results-synchronize time
                    precision = newPrecision;
                    clientToServerDelta = newClientToServerDelta;
                }

            }//история сброшена, precision не определён
            else
            {
                historyResetRequested = false;
                for (int i = 0; i < history.Length; i++)
                {
                    history[i].delta = delta;
                    history[i].rtt = rtt;
                }
                //take drastic moves on first RTTs
                precision = rtt;
                clientToServerDelta = delta;
            }

        }
        //Whether internal state of this synccore is considered synchronzed
        /**
         * @return whether internal state of this synccore is considered synchronized.
         */
        public bool IsSynchronized()
        {
            //precision known,this synchcore is synchronized
            return !(precision == -1);
        }
        //return current local time
        /**
         * @return current local time used by this synccore.this
         */
        public long GetLocalTime()
        {
            // Milliseconds since the Unix epoch in UTC, so it is unaffected by local time zone
            // changes.
            long now = (long)(DateTime.UtcNow - Jan1st1970).TotalMilliseconds;
            return now;
        }
        //return estimate of current sercer
        public long GetServerTime()
        {
            // Battle.current must be non-null here; in editor mode server time is just local time.
            if (MW2.Gameplay.Battle.current.HasMode(MW2.Gameplay.Battle.Mode.Editor))
            {
                return GetLocalTime();
            }
            long local = GetLocalTime();
            long serverTime = local + clientToServerDelta;
            // The reported server time never goes backwards, even when a new delta is smaller.
            if (serverTime < lastReportedTime)
            {
                //never report time going backwards
                serverTime = lastReportedTime;
            }
            lastReportedTime = serverTime;
            return serverTime;
        }
        //get client-server de style delta value in Millisecond
        public long GetClientToServerDelta()
        {
            return clientToServerDelta;
        }
        //request to disregard older entries in history
        /**
         * Request to discard older entries. Calling this very case RTT is expected to
         * incrise and the current history is expected to be innacurate.
         */
        public void RequestHistoryReset()
        {
            historyResetRequested = true;
        }

        //debug dump of actual state
        /**
         * Dump state of synccore internals. Used only for debug purposes.
         */
        public void DebugDumpState()
        {

            long localTime = GetLocalTime();
            long estimatedServer = localTime + clientToServerDelta;
            long actualCoordinatedTime = GetServerTime();
            for (int i = historyCurrentIndex; i >= 0; i--)
            {
                HistoryEntry current = history[i];
            }
            for (int i = history.Length - 1; i > historyCurrentIndex; i--)
            {
                HistoryEntry current = history[i];
            }
        }
    }
}
