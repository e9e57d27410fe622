namespace MW2.Gameplay.Modules {

    using System;
    using MW2.UI.Gameplay.Gameplay;
    using UnityEngine;

    /// <summary>
    /// Keeps the device screen awake for the whole battle and gives back the previous sleep
    /// timeout when the battle unloads.
    /// </summary>
    [Serializable]
    public class SleepTimeoutModule : ModuleBase {

        /// <summary>
        /// The engine's value for "never sleep".
        /// </summary>
        private const int NEVER_SLEEP = -1;

        private int previousSleepTimeout;

        public SleepTimeoutModule(Battle battle, GameplayComponent root) : base(battle, root) {

            this.previousSleepTimeout = Screen.sleepTimeout;

        }

        public override void OnLoadEnd() {

            base.OnLoadEnd();

            Screen.sleepTimeout = NEVER_SLEEP;

        }

        public override void OnUnload(Action callback) {

            Screen.sleepTimeout = this.previousSleepTimeout;

            base.OnUnload(callback);

        }

    }

}
