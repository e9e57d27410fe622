// Stand-in for the ME plug-in's file system module: the cache folder is the engine's temporary cache folder, which the start program sets.
using System.IO;
using UnityEngine;

namespace ME.FS {

    public abstract class FileSystem {

        /// <summary>The cache folder, created if missing.</summary>
        public abstract string GetCachePath();

    }

}

namespace ME.FS.Core.Detail {

    public class FileSystemCommon : ME.FS.FileSystem {

        public override string GetCachePath() {
            var path = Application.temporaryCachePath;
            Directory.CreateDirectory(path);
            return path;
        }

    }

}

namespace ME.FS.Lib {

    /// <summary>One shared TImpl, seen as TBase.</summary>
    public static class Singleton<TBase, TImpl> where TImpl : TBase, new() {

        private static TBase created;
        private static bool isCreated;

        public static TBase instance {
            get {
                if (isCreated == false) {
                    created = new TImpl();
                    isCreated = true;
                }
                return created;
            }
        }

    }

}
