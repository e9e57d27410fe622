// Stand-in for the window framework (UnityEngine.UI.Windows): how a show or hide runs (fluent Replace… calls).
using System;

namespace UnityEngine.UI.Windows {

    using Action = System.Action;

    /// <summary>
    /// Parameters of one show or hide. Headless there is no animation: a show or hide ends at once (after
    /// its delay), so the immediately, reset-animation and manual settings change nothing; Call() runs the
    /// callback, once.
    /// </summary>
    public class AppearanceParameters {

        private bool forced;
        private float delay;
        private Action callback;

        public static AppearanceParameters Default() {

            return new AppearanceParameters();

        }

        private AppearanceParameters Copy() {

            return (AppearanceParameters)this.MemberwiseClone();

        }

        public AppearanceParameters ReplaceImmediately(bool immediately = true) { return this.Copy(); }
        public AppearanceParameters ReplaceForced(bool forced = true) { var p = this.Copy(); p.forced = forced; return p; }
        public AppearanceParameters ReplaceResetAnimation(bool forced = true) { return this.Copy(); }
        public AppearanceParameters ReplaceManual(bool manual = true) { return this.Copy(); }
        public AppearanceParameters ReplaceDelay(float delay) { var p = this.Copy(); p.delay = delay; return p; }
        public AppearanceParameters ReplaceCallback(Action callback) { var p = this.Copy(); p.callback = callback; return p; }

        public bool GetForced() { return this.forced; }
        public float GetDelay() { return this.delay; }

        /// <summary>Runs the callback (once).</summary>
        public void Call() {

            var callback = this.callback;
            this.callback = null;
            if (callback != null) callback();

        }

    }

}
