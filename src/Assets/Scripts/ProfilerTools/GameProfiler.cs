using System.Threading;

namespace Assets.Scripts.ProfilerTools {

    /// <summary>
    /// Named profiling marks. The callers only keep the returned id, which is unique per call
    /// (thread-safe); isProdDebugOnly marks watches meant for debug builds only.
    /// </summary>
    public static class GameProfiler {

        private static long lastId;

        public static long BeginWatch(string name, bool isProdDebugOnly = true) {

            return Interlocked.Increment(ref GameProfiler.lastId);

        }

    }

}
