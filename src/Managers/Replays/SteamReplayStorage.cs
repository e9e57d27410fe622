using System;

namespace MW2.Managers.Replays {
    /// <summary>
    /// Replays in the local replay folder, for Steam to synchronise: usable only while Steam is
    /// running (SteamManager initialized), otherwise Initialize reports false.
    /// </summary>
    public class SteamReplayStorage : LocalReplayStorage {
        public override StorageType type {
            get {
                return StorageType.Steam;
            }
        }

        public override void Initialize(Action<Boolean> callback) {
            if (SteamManager.initialized == false) {
                UseCallback(callback, false);
                return;
            }
            base.Initialize(callback);
        }
    }
}
