// Stand-in for the ME plug-in: tells a long loop inside a coroutine when it has used its time slice for this frame.
using System.Diagnostics;

namespace ME {

    public class LongrunTimer {

        /// <summary>Work allowed per frame before ShouldPause answers true.</summary>
        public const double SLICE_MILLISECONDS = 10d;

        private readonly bool canPause;
        private readonly Stopwatch stopwatch = Stopwatch.StartNew();

        public LongrunTimer(bool canPause) {
            this.canPause = canPause;
        }

        public bool ShouldPause() => this.canPause == true && this.stopwatch.Elapsed.TotalMilliseconds >= SLICE_MILLISECONDS;

        public void Reset() => this.stopwatch.Restart();

    }

}
