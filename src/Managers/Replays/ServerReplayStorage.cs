using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MW2.Gameplay.Modules.Network;
using MW2.Managers.Multiplayer;
using MW2.ServerApi;

namespace MW2.Managers.Replays {
    /// <summary>
    /// Replays kept by the game server: the player's battle history gives the headers, and a
    /// replay's actions come from its match id (v/history calls of NetworkManager). The server
    /// records the battles itself, so nothing is saved or removed from here.
    /// </summary>
    public class ServerReplayStorage : ReplayStorageBase {
        public override StorageType type {
            get {
                return StorageType.Server;
            }
        }

        public override void Initialize(Action<Boolean> callback) {
            UseCallback(callback, true);
        }

        /// <summary>
        /// The client cannot upload replays: always false.
        /// </summary>
        public override void SaveReplay(DateTime date, Byte[] historyItemData, Byte[] actionsData, Action<Boolean> callback = null) {
            UseCallback(callback, false);
        }

        /// <summary>
        /// One header per battle of the local player's history: the history item as JSON, with
        /// its match id as the reference; null when the history cannot be had.
        /// </summary>
        protected override void LoadRawHeadersData(Action<List<IReplayHistoryData>> callback) {
            var userId = SocialUtils.GetActive().GetLocalProfile().serverUserId;
            NetworkManager.GetBattlesHistory(userId, response => {
                if (response.WithError() == true || response.data == null || response.data.list == null) {
                    UseCallback(callback, (List<IReplayHistoryData>)null);
                    return;
                }
                var headers = response.data.list.Select(x => (IReplayHistoryData)new HistoryData(x)).ToList();
                UseCallback(callback, headers);
            });
        }

        protected override void LoadReplayData(String actionsFileName, Action<Byte[]> callback) {
            Int64 matchId;
            if (Int64.TryParse(actionsFileName, out matchId) == false) {
                UseCallback(callback, (Byte[])null);
                return;
            }
            this.LoadReplayData(matchId, callback);
        }

        protected override void LoadReplayData(Int32 matchId, Action<Byte[]> callback) {
            this.LoadReplayData((Int64)matchId, callback);
        }

        /// <summary>
        /// The server sends a replay as packed package blocks (one per recorded player); they are
        /// joined into one block (none: a match without moves). Null when the replay cannot be had.
        /// </summary>
        protected override void LoadReplayData(Int64 matchId, Action<Byte[]> callback) {
            NetworkManager.GetReplayRPCs(matchId, response => {
                var blocks = response.WithError() == false && response.data != null ? response.data.listEx : null;
                if (blocks == null) {
                    UseCallback(callback, (Byte[])null);
                    return;
                }
                if (blocks.Count == 1) {
                    UseCallback(callback, blocks[0]);
                    return;
                }
                var joined = new NetworkPackageRawData();
                joined.networkPackges = blocks.SelectMany(x => {
                    var block = new NetworkPackageRawData();
                    block.Unpack(x);
                    return block.networkPackges;
                }).ToArray();
                UseCallback(callback, joined.Pack());
            });
        }

        /// <summary>
        /// The server keeps its own replays, so there is always room.
        /// </summary>
        public override void CheckAndFlushOldReplays(Int32 minSizeRequired, Action<Boolean> callback = null) {
            UseCallback(callback, true);
        }

        /// <summary>
        /// Nothing is cached here, so there is nothing to refresh.
        /// </summary>
        protected override void RefreshFiles(Action callback = null) {
            if (callback != null) callback();
        }

        public override void RemoveAllFiles(Action callback = null) {
            if (callback != null) callback();
        }

        private class HistoryData : IReplayHistoryData {
            public Byte[] data { get; private set; }
            public String referenceFileName { get; private set; }

            public HistoryData(HistoryListTO.HistoryItem item) {
                this.data = Encoding.UTF8.GetBytes(JSON.Serialize(item));
                this.referenceFileName = item.matchId.ToString();
            }
        }
    }
}
