/*
 * Keeps replays in a cache folder as file pairs, a header file and an actions file sharing one
 * base name, and serves them through the shared replay storage API. Public entry points hand work
 * to StartThread and report back through AddCallback or UseCallback, while the _INTERNAL bodies do
 * the disk work. Reads and writes of the file list, the total size and the header cache in the
 * threaded bodies happen under a lock on files. Saving, header loading and flushing each refresh
 * the file list first, so they act on the folder's current contents.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ME.FS;
using ME.FS.Core;
using ME.FS.Core.Detail;
using ME.FS.Lib;
using MW2.Managers.Replays.Thread;

namespace MW2.Managers.Replays {
    public class LocalReplayStorage : ReplayStorageBase {
        /// <summary>
        /// Byte budget for the whole folder; CheckAndFlushOldReplays deletes the oldest replays
        /// until the free part of this budget covers a request.
        /// </summary>
        public const Int32 filesSizeQuota = 10000000;
        public const String replayFolderName = "Replays";

        public readonly String dataPath;

        /// <summary>
        /// Sum of the sizes of all files in the folder as of the last refresh, lowered as the flush
        /// deletes files.
        /// </summary>
        public Int64 allFilesSize { get; private set; }

        /// <summary>
        /// Header cache keyed by header file name without its folder; replaced as a whole on every
        /// refresh so entries for removed files drop out.
        /// </summary>
        private Dictionary<String, ReplayHistoryData> historyData = new Dictionary<String, ReplayHistoryData>();
        /// <summary>
        /// Snapshot of the folder taken by RefreshFiles_INTERNAL; also the lock object for the
        /// shared state here.
        /// </summary>
        private readonly List<FileInfo> files = new List<FileInfo>();
        private readonly Object checkAndCreateReplayFolderMutex = new Object();

        public LocalReplayStorage() {
            this.dataPath = Path.Combine(Singleton<FileSystem, FileSystemCommon>.instance.GetCachePath(), LocalReplayStorage.replayFolderName);
        }

        public override StorageType type {
            get {
                return StorageType.Local;
            }
        }

        public override void Initialize(Action<Boolean> callback) {
            RefreshFiles(() => UseCallback(callback, true));
        }

        public override void SaveReplay(DateTime date, Byte[] historyItemData, Byte[] actionsData, Action<Boolean> callback = null) {
            // Only the actions bytes go through ZipData; the header bytes are written as given.
            ZipData(actionsData, zipped => StartThread(() => SaveReplay_INTERNAL(date, historyItemData, zipped, callback)));
        }

        /// <summary>
        /// DO NOT CALL THIS METHOD FROM UNITY THREAD!!!
        /// </summary>
        public void SaveReplay_INTERNAL(DateTime date, Byte[] historyItemData, Byte[] actionsData, Action<Boolean> callback = null) {
            lock (this.files) {
                var loadPath = this.CheckAndCreateReplayFolder();
                // The timestamp resolves to the second on a 12-hour clock with an AM/PM designator
                // and becomes the shared base name of both files, which is how the pair is matched
                // later.
                String itemFileName = date.ToString("yyyy-MM-dd_hh-mm-ss-tt");
                var historyItemName = String.Format("replay-{0}{1}", itemFileName, REPLAY_HISTORY_EXTENTION);
                var actionsItemName = String.Format("replay-{0}{1}", itemFileName, REPLAY_ACTIONS_EXTENTION);
                String historyItemFileName = Path.Combine(loadPath, historyItemName);
                String actionsItemName2 = Path.Combine(loadPath, actionsItemName);
                File.WriteAllBytes(historyItemFileName, historyItemData);
                File.WriteAllBytes(actionsItemName2, actionsData);
            }
            // The refresh runs after the lock is released, so the new pair is in the list and
            // header cache before the callback reports true.
            this.RefreshFiles(() => this.AddCallback(callback, true));
        }

        protected override void LoadRawHeadersData(Action<List<IReplayHistoryData>> callback) {
            // The refresh rebuilds the header cache, and only then are the cached values copied
            // out.
            RefreshFiles(() => StartThread(() => this.LoadRawHeadersData_INTERNAL(callback)));
        }

        /// <summary>
        /// DO NOT CALL THIS METHOD FROM UNITY THREAD!!!
        /// </summary>
        private void LoadRawHeadersData_INTERNAL(Action<List<IReplayHistoryData>> callback) {
            lock (this.files) {
                // The values are copied into a new list under the lock, so the caller gets a
                // snapshot that later refreshes cannot change.
                var values = this.historyData.Values.OfType<IReplayHistoryData>().ToList();
                this.AddCallback(callback, values);
            }
        }

        protected override void LoadReplayData(String actionsFileName, Action<Byte[]> callback) {
            StartThread(() => this.LoadReplayData_INTERNAL(actionsFileName, callback));
        }

        private void LoadReplayData_INTERNAL(String actionsFileName, Action<Byte[]> callback) {
            Byte[] zipped = null;
            // A read failure is swallowed, leaving zipped null, and that null is still handed to
            // UnZipData.
            try {
                zipped = File.ReadAllBytes(actionsFileName);
            } catch (Exception) {
            }
            UnZipData(zipped, unzipped => this.AddCallback(callback, unzipped));
        }

        protected override void LoadReplayData(Int32 matchId, Action<Byte[]> callback) {
            var fileName = String.Empty;
            lock (this.files) {
                // matchId is a position in the enumeration of the cached headers; out-of-range
                // values report null right away.
                if (matchId < 0 || matchId >= this.historyData.Count) {
                    this.AddCallback(callback, null);
                    return;
                }
                fileName = this.historyData.Values.ElementAt(matchId).referenceFileName;
            }
            this.LoadReplayData(fileName, callback);
        }

        public override void CheckAndFlushOldReplays(Int32 minSizeRequired, Action<Boolean> callback = null) {
            this.RefreshFiles(() => StartThread(() => this.CheckAndFlushOldReplays_Internal(minSizeRequired, callback)));
        }

        /// <summary>
        /// DO NOT CALL THIS METHOD FROM UNITY THREAD!!!
        /// </summary>
        public void CheckAndFlushOldReplays_Internal(Int32 minSizeRequired, Action<Boolean> callback = null) {
            lock (this.files) {
                // Example: with 9,500,000 bytes stored and 1,000,000 requested, only 500,000 of
                // the 10,000,000 budget is free, so the oldest pair is deleted and the check
                // repeats until enough is free or no files remain.
                while (filesSizeQuota - this.allFilesSize < minSizeRequired && this.files.Count > 0) {
                    var actualHeader = this.files.Where(x => x.CheckExtention(REPLAY_HISTORY_EXTENTION) == true).OrderBy(x => x.creationDate);
                    var fileHeader = actualHeader.FirstOrDefault();
                    // Only non-header files remain, so nothing more can be freed and the flush
                    // reports false.
                    if (fileHeader == null) {
                        this.AddCallback(callback, false);
                        return;
                    }
                    this.files.Remove(fileHeader);
                    this.allFilesSize -= fileHeader.size;
                    fileHeader.Delete();
                    // The actions file is found by swapping the header extension for the actions
                    // extension on the same base name, as saving created them.
                    var actionsFileName = fileHeader.path.Substring(0, fileHeader.path.Length - REPLAY_HISTORY_EXTENTION.Length) + REPLAY_ACTIONS_EXTENTION;
                    var fileActions = this.files.FirstOrDefault(x => x.path == actionsFileName);
                    if (fileActions != null) {
                        this.files.Remove(fileActions);
                        this.allFilesSize -= fileActions.size;
                        fileActions.Delete();
                    }
                }
            }
            // True when the free part of the budget now covers the request, including when no
            // deletion was needed.
            this.AddCallback(callback, filesSizeQuota - this.allFilesSize >= minSizeRequired);
        }

        protected override void RefreshFiles(Action callback = null) {
            StartThread(() => this.RefreshFiles_INTERNAL(callback));
        }

        /// <summary>
        /// DO NOT CALL THIS METHOD FROM UNITY THREAD!!!
        /// </summary>
        public void RefreshFiles_INTERNAL(Action callback) {
            lock (this.files) {
                // The list is rebuilt from the directory each time, so files added or deleted by
                // other means are picked up.
                this.files.Clear();
                var loadPath = this.CheckAndCreateReplayFolder();
                var names = Directory.GetFiles(loadPath);
                for (Int32 i = 0; i < names.Length; ++i) {
                    var fileName = names[i];
                    var info = new FileInfo(fileName);
                    files.Add(info);
                }
                this.allFilesSize = 0;
                for (Int32 i = 0; i < this.files.Count; ++i) {
                    this.allFilesSize += this.files[i].size;
                }
                this.UpdateHistoryData();
            }
            this.AddCallback(callback);
        }

        private void UpdateHistoryData() {
            // Mark and sweep: every entry starts unmarked, each header still on disk marks its
            // entry, and the final filter drops the rest.
            foreach (var element in this.historyData.Values) {
                element.isChecked = false;
            }
            for (Int32 i = 0; i < this.files.Count; ++i) {
                var file = this.files[i];
                if (file.path.EndsWith(REPLAY_HISTORY_EXTENTION) == false)
                    continue;
                var fileName = Path.GetFileName(file.path);
                ReplayHistoryData info;
                // A header file is read from disk only when it is new or its size changed;
                // otherwise the cached bytes are reused.
                if (this.historyData.TryGetValue(fileName, out info) == false || info.size != file.size) {
                    info = new ReplayHistoryData();
                    var allBytesHeader = File.ReadAllBytes(file.path);
                    info.size = file.size;
                    info.referenceFileName = file.path.Substring(0, file.path.Length - REPLAY_HISTORY_EXTENTION.Length) + REPLAY_ACTIONS_EXTENTION;
                    info.data = allBytesHeader;
                    this.historyData[fileName] = info;
                }
                info.isChecked = true;
            }
            this.historyData = this.historyData.Where(x => x.Value.isChecked == true).ToDictionary(x => x.Key, x => x.Value);
        }

        private void ClearNonReplayFiles(Action callback) {
            RefreshFiles(() => StartThread(() => this.ClearNonReplayFiles_INTERNAL(callback)));
        }

        private void ClearNonReplayFiles_INTERNAL(Action callback) {
            lock (this.files) {
                // Anything lacking both replay extensions counts as foreign and is removed from
                // the list and deleted.
                var wrongFiles = this.files.Where(x => x.CheckExtention(REPLAY_ACTIONS_EXTENTION) == false && x.CheckExtention(REPLAY_HISTORY_EXTENTION) == false).ToList();
                this.files.RemoveAll(x => wrongFiles.Contains(x) == true);
                for (Int32 i = 0; i < wrongFiles.Count; ++i) {
                    wrongFiles[i].Delete();
                }
            }
            AddCallback(callback);
        }

        public override void RemoveAllFiles(Action callback = null) {
            // Runs synchronously on the caller's thread and deletes every file in the folder
            // whatever its extension; the total size and header cache are rebuilt only by a later
            // refresh.
            lock (this.files) {
                this.files.Clear();
                var loadPath = this.CheckAndCreateReplayFolder();
                var directory = new DirectoryInfo(loadPath);
                foreach (var file in directory.GetFiles()) {
                    file.Delete();
                }
            }
            AddCallback(callback);
        }

        private String CheckAndCreateReplayFolder() {
            lock (this.checkAndCreateReplayFolderMutex) {
                if (Directory.Exists(this.dataPath) == false) {
                    Directory.CreateDirectory(this.dataPath);
                }
            }
            return this.dataPath;
        }

        #region Private class

        /// <summary>
        /// Cache entry for one header file; size detects a changed file and isChecked is the mark
        /// used by UpdateHistoryData.
        /// </summary>
        private class ReplayHistoryData : IReplayHistoryData {
            public Int64 size;
            public Boolean isChecked;

            public Byte[] data { get; set; }
            public String referenceFileName { get; set; }
        }

        /// <summary>
        /// Captures path, size and creation time once at construction; the flush orders by
        /// creationDate and the totals sum size.
        /// </summary>
        private class FileInfo {
            public readonly String path;
            public readonly DateTime creationDate;
            public readonly Int64 size;

            private System.IO.FileInfo info;

            public FileInfo(String filePath) {
                this.path = filePath;
                this.info = new System.IO.FileInfo(filePath);
                this.size = this.info.Length;
                this.creationDate = this.info.CreationTime;
            }

            public void Delete() {
                // Clearing info after deletion makes a repeated Delete a no-op.
                if (this.info == null)
                    return;
                this.info.Delete();
                this.info = null;
            }

            public Boolean CheckExtention(String extention) {
                return this.path.EndsWith(extention);
            }
        }

        #endregion
    }
}
