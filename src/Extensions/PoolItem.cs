namespace MW2.Extensions {

    using System;

    /// <summary>
    /// Base of pooled simulation objects (bullets, souls); the statics reach the shared Pool.
    /// </summary>
    [Serializable]
    public abstract class PoolItem : IPoolItem {

        [NonSerialized] private bool _inPool;
        [NonSerialized] private int _poolIndex = -1;

        public bool inPool {
            get => this._inPool;
            set => this._inPool = value;
        }

        public int poolIndex {
            get => this._poolIndex;
            set => this._poolIndex = value;
        }

        /// <summary>
        /// Called once, when the pool creates the item.
        /// </summary>
        public virtual void OnNewPool() {
        }

        public void Recycle() {

            Pool.Recycle(this);

        }

        public static void CreatePool<T>(int count) where T : class, new() {

            Pool.CreatePool<T>(count);

        }

        public static T Spawn<T>(int capacity) where T : class, IPoolItem, new() {

            return Pool.Spawn<T>(capacity);

        }

    }

}
