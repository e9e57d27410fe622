namespace MW2.Gameplay.Modules {

    using System;
    using MW2.UI.Gameplay.Gameplay;

    /// <summary>
    /// Base of every battle module: the battle and its root component, the time-scale group and
    /// the virtual life cycle that Battle drives. Loading progress is counted in iterations: a
    /// module registers how many it expects and completes them one by one.
    /// </summary>
    [Serializable]
    public abstract class ModuleBase : IModule {

        /// <summary>
        /// Battle.timeScales holds one scale per group; only Gameplay modules follow the gameplay
        /// time scale (tutorial slow motion), Default modules always run at full speed.
        /// </summary>
        public enum ModuleGroup : byte {

            Default = 0,
            Gameplay = 1

        }

        [NonSerialized] public Battle battle;
        [NonSerialized] public GameplayComponent root;

        [NonSerialized] private Action onLoadingProgressChanged;
        private int loadingIterations;
        private int loadingIterationsCompleted;

        protected ModuleBase() {
        }

        protected ModuleBase(Battle battle, GameplayComponent root) {

            this.battle = battle;
            this.root = root;

        }

        public virtual ModuleGroup group => ModuleGroup.Default;

        public virtual void OnLoadBegin(Action callback) {

            if (callback != null) callback.Invoke();

        }

        public virtual void OnLoadEnd() {
        }

        public virtual void OnBattleStarted() {
        }

        public virtual void OnUnload(Action callback) {

            this.onLoadingProgressChanged = null;
            if (callback != null) callback.Invoke();

        }

        public virtual void AdvanceTick(float deltaTime) {
        }

        public virtual void Update(float deltaTime) {
        }

        public virtual void OnPreRestart() {
        }

        public virtual void OnRestart() {
        }

        public virtual void OnPreRender() {
        }

        public virtual void SetPause(bool paused) {
        }

        /// <summary>
        /// Weight of this module in the battle's loading bar.
        /// </summary>
        public virtual int GetLoadingFrames() {

            return 1;

        }

        public void LoadingRegisterCallback(Action onProgressChanged) {

            this.onLoadingProgressChanged = onProgressChanged;

        }

        public void LoadingReset() {

            this.loadingIterations = 0;
            this.loadingIterationsCompleted = 0;

        }

        /// <summary>
        /// Adds to the iterations already registered, so a module may register its work in parts.
        /// </summary>
        public void LoadingRegisterIterations(int count) {

            this.loadingIterations += count;

        }

        public void LoadingCompleteIteration() {

            ++this.loadingIterationsCompleted;
            if (this.onLoadingProgressChanged != null) this.onLoadingProgressChanged.Invoke();

        }

        /// <summary>
        /// 0..1; a module that registered nothing counts as loaded.
        /// </summary>
        public float GetLoadingProgress() {

            if (this.loadingIterations <= 0) return 1f;
            var progress = (float)this.loadingIterationsCompleted / this.loadingIterations;
            return progress > 1f ? 1f : progress;

        }

    }

}
