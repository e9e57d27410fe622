// Stand-in for the window framework (UnityEngine.UI.Windows): how a show or hide runs (fluent Replace… calls).
using System;

namespace UnityEngine.UI.Windows {

    using Action = System.Action;

    /// <summary>
    /// Parameters of one show or hide. Headless there is no animation: a show or hide ends at once (after
    /// its delay); Call() runs the callback, once.
    /// </summary>
    public class AppearanceParameters {

        private bool immediately;
        private bool forced;
        private bool resetAnimation;
        private bool manual;
        private float delay;
        private Action callback;

        public static AppearanceParameters Default() {

            return new AppearanceParameters();

        }

        private AppearanceParameters Copy() {

            return (AppearanceParameters)this.MemberwiseClone();

        }

        public AppearanceParameters ReplaceImmediately(bool immediately = true) { var p = this.Copy(); p.immediately = immediately; return p; }
        public AppearanceParameters ReplaceForced(bool forced = true) { var p = this.Copy(); p.forced = forced; return p; }
        public AppearanceParameters ReplaceResetAnimation(bool forced = true) { var p = this.Copy(); p.resetAnimation = forced; return p; }
        public AppearanceParameters ReplaceManual(bool manual = true) { var p = this.Copy(); p.manual = manual; return p; }
        public AppearanceParameters ReplaceDelay(float delay) { var p = this.Copy(); p.delay = delay; return p; }
        public AppearanceParameters ReplaceCallback(Action callback) { var p = this.Copy(); p.callback = callback; return p; }

        public bool GetImmediately() { return this.immediately; }
        public bool GetForced() { return this.forced; }
        public bool GetResetAnimation() { return this.resetAnimation; }
        public bool GetManual() { return this.manual; }
        public float GetDelay() { return this.delay; }

        /// <summary>Runs the callback (once).</summary>
        public void Call() {

            var callback = this.callback;
            this.callback = null;
            if (callback != null) callback();

        }

    }

}
