/*
 * Owns the replay storages, reusing an existing storage of the requested kind or creating,
 * starting and keeping a new one only if its start succeeds. Lookups fall back to the local
 * storage when the requested kind is absent, and Update ticks every registered storage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MW2.Managers.Replays;
using UnityEngine;

namespace MW2.Managers {
    public class ReplaysManager : BaseManager<ReplaysManager> {
        private readonly List<ReplayStorageBase> storages = new List<ReplayStorageBase>();

        public ReplaysManager() {
        }

        public override IEnumerator Initialize(Action callback) {
            // Local is registered first so it is already in the list when later lookups fall back
            // to it.
            RegisterStorage(ReplayStorageBase.StorageType.Local);
            RegisterStorage(ReplayStorageBase.StorageType.Server);
            return base.Initialize(callback);
        }

        private void Update() {
            for (Int32 i = 0; i < this.storages.Count; ++i) {
                this.storages[i].Update();
            }
        }

        public static ReplayStorageBase GetStorage(ReplayStorageBase.StorageType storageType) {
            // Example: asking for Steam when only Local and Server are registered returns the
            // Local storage; the result is null only when Local is absent too.
            return instance.GetStorage_INTERNAL(storageType) ?? instance.GetStorage_INTERNAL(ReplayStorageBase.StorageType.Local);
        }

        public static void RegisterStorage(ReplayStorageBase.StorageType storageType, Action<ReplayStorageBase> callback = null) {
            instance.RegisterStorage_INTERNAL(storageType, callback);
        }

        private ReplayStorageBase GetStorage_INTERNAL(ReplayStorageBase.StorageType storageType) {
            return this.storages.FirstOrDefault(x => x.type == storageType);
        }

        private void RegisterStorage_INTERNAL(ReplayStorageBase.StorageType storageType, Action<ReplayStorageBase> callback = null) {
            var storage = GetStorage(storageType);
            // The type check is needed because GetStorage may have returned the local fallback
            // rather than a storage of the requested kind.
            if (storage != null && storage.type == storageType) {
                ReplayStorageBase.UseCallback(callback, storage);
                return;
            }
            switch (storageType) {
                case ReplayStorageBase.StorageType.Local:
                    storage = new LocalReplayStorage();
                    break;
                case ReplayStorageBase.StorageType.Steam:
                    storage = new SteamReplayStorage();
                    break;
                case ReplayStorageBase.StorageType.Server:
                    storage = new ServerReplayStorage();
                    break;
            }
            if (storage == null) {
                ReplayStorageBase.UseCallback(callback, (ReplayStorageBase)null);
                return;
            }
            // The storage is listed before its initialization finishes, and taken out again if
            // that initialization reports false.
            this.storages.Add(storage);
            storage.Initialize(res => {
                if (res == true) {
                    ReplayStorageBase.UseCallback(callback, storage);
                }
                else {
                    this.storages.Remove(storage);
                    ReplayStorageBase.UseCallback(callback, (ReplayStorageBase)null);
                }
            });
        }
    }
}
