using System;

namespace Assets.Scripts.ProfilerTools {

    /// <summary>
    /// Marks a method for the profiler: whether it runs as a coroutine and whether it is timed.
    /// The values are stored as given.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class CoroutineMethodAttribute : Attribute {

        public readonly bool isCoroutine;
        public readonly bool isProfiled;

        public CoroutineMethodAttribute(bool isCoroutine, bool isProfiled = true) {

            this.isCoroutine = isCoroutine;
            this.isProfiled = isProfiled;

        }

    }

}
