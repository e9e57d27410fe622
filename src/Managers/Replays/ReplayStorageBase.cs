using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Assets.Scripts.ProfilerTools;
using MW2.Gameplay.Modules.Network;
using MW2.Managers.Multiplayer;
using MW2.Managers.Replays.Thread;

namespace MW2.Managers.Replays {
    /// <summary>
    /// A place where replays are kept. A replay is a header (the history item) and the actions
    /// (the battle's network packages). Storages may work on worker threads (StartThread): their
    /// results are queued with AddCallback and handed out on the main thread by Update, which
    /// ReplaysManager calls every frame.
    /// </summary>
    public abstract class ReplayStorageBase {
        public enum StorageType : byte {
            Local = 0,
            Steam = 1,
            Server = 2,
        }

        public const String REPLAY_HISTORY_EXTENTION = ".history";
        public const String REPLAY_ACTIONS_EXTENTION = ".actions";

        private readonly ConcurrentQueue<ICallback> callbacks = new ConcurrentQueue<ICallback>();

        public abstract StorageType type { get; }

        /// <summary>
        /// Calls back true when the storage can be used.
        /// </summary>
        public abstract void Initialize(Action<Boolean> callback);

        public abstract void SaveReplay(DateTime date, Byte[] historyItemData, Byte[] actionsData, Action<Boolean> callback = null);

        protected abstract void LoadRawHeadersData(Action<List<IReplayHistoryData>> callback);

        protected abstract void LoadReplayData(String actionsFileName, Action<Byte[]> callback);

        protected abstract void LoadReplayData(Int32 matchId, Action<Byte[]> callback);

        /// <summary>
        /// Ids beyond the Int32 range give null here; a storage with long ids overrides this.
        /// </summary>
        protected virtual void LoadReplayData(Int64 matchId, Action<Byte[]> callback) {
            if (matchId < Int32.MinValue || matchId > Int32.MaxValue) {
                UseCallback(callback, (Byte[])null);
                return;
            }
            this.LoadReplayData((Int32)matchId, callback);
        }

        /// <summary>
        /// Frees old replays until minSizeRequired bytes fit; calls back whether they fit.
        /// </summary>
        public abstract void CheckAndFlushOldReplays(Int32 minSizeRequired, Action<Boolean> callback = null);

        protected abstract void RefreshFiles(Action callback = null);

        public abstract void RemoveAllFiles(Action callback = null);

        /// <summary>
        /// The battle's network packages of a replay, ready to be played (their parameters
        /// unpacked); null when the replay cannot be read.
        /// </summary>
        public void LoadReplayPackages(Int64 matchId, Action<NetworkPackage[]> callback) {
            this.LoadReplayData(matchId, data => {
                if (data == null) {
                    UseCallback(callback, (NetworkPackage[])null);
                    return;
                }
                NetworkPackage[] packages;
                try {
                    var block = new NetworkPackageRawData();
                    block.Unpack(data);
                    packages = block.networkPackges;
                    for (var i = 0; i < packages.Length; i++) {
                        packages[i].parameters = NetworkRPC.ExtractParametrs(packages[i].parameters);
                    }
                } catch (Exception e) {
                    GameLog.LogError(String.Format("Replay {0} cannot be read: {1}", matchId, e.Message));
                    packages = null;
                }
                UseCallback(callback, packages);
            });
        }

        /// <summary>
        /// Runs the queued callbacks; main thread only.
        /// </summary>
        public void Update() {
            ICallback callback;
            while (this.callbacks.TryDequeue(out callback) == true) {
                callback.Invoke();
            }
        }

        /// <summary>
        /// Calls callback with value now, if there is a callback.
        /// </summary>
        public static void UseCallback<T>(Action<T> callback, T value) {
            if (callback != null) {
                callback(value);
            }
        }

        /// <summary>
        /// Queues callback for the main thread; safe from any thread.
        /// </summary>
        protected void AddCallback(Action callback) {
            if (callback != null) {
                this.callbacks.Enqueue(new Callback(callback));
            }
        }

        protected void AddCallback<T>(Action<T> callback, T value) {
            if (callback != null) {
                this.callbacks.Enqueue(new Callback<T>(callback, value));
            }
        }

        /// <summary>
        /// Runs action on a background thread; an exception there is logged, not thrown.
        /// </summary>
        protected static void StartThread(Action action) {
            var thread = new System.Threading.Thread(() => {
                try {
                    action();
                } catch (Exception e) {
                    GameLog.LogError(String.Format("Replay storage thread failed: {0}", e));
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// GZip-compresses data and calls back at once, on the calling thread; null stays null.
        /// </summary>
        protected static void ZipData(Byte[] data, Action<Byte[]> callback) {
            if (data == null) {
                UseCallback(callback, (Byte[])null);
                return;
            }
            using (var output = new MemoryStream()) {
                using (var zip = new GZipStream(output, CompressionMode.Compress)) {
                    zip.Write(data, 0, data.Length);
                }
                UseCallback(callback, output.ToArray());
            }
        }

        /// <summary>
        /// Reverses ZipData; null or data that is not GZip gives null.
        /// </summary>
        protected static void UnZipData(Byte[] data, Action<Byte[]> callback) {
            Byte[] result = null;
            if (data != null) {
                try {
                    using (var input = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
                    using (var output = new MemoryStream()) {
                        input.CopyTo(output);
                        result = output.ToArray();
                    }
                } catch (InvalidDataException) {
                    result = null;
                }
            }
            UseCallback(callback, result);
        }
    }
}
