namespace MW2.Extensions {

    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Pools of plain objects, one per item type. IPoolItem items come back through Recycle and
    /// are handed out again by Spawn; Clear drops every pool when a battle ends.
    /// </summary>
    public static class Pool {

        private static readonly Dictionary<Type, Stack<object>> pools = new Dictionary<Type, Stack<object>>();

        /// <summary>
        /// Makes sure the pool of T holds at least count free items.
        /// </summary>
        public static void CreatePool<T>(int count) where T : class, new() {

            var pool = GetPool(typeof(T));
            while (pool.Count < count) {

                var item = new T();
                (item as IPoolItem)?.OnNewPool();
                Push(pool, item);

            }

        }

        /// <summary>
        /// Takes a free item; an empty pool is first refilled with capacity new items.
        /// </summary>
        public static T Spawn<T>(int capacity) where T : class, IPoolItem, new() {

            var pool = GetPool(typeof(T));
            if (pool.Count == 0) CreatePool<T>(capacity > 0 ? capacity : 1);

            var item = (T)pool.Pop();
            item.inPool = false;
            item.poolIndex = -1;
            return item;

        }

        /// <summary>
        /// Returns the item to the pool of its own type; an item already in a pool is ignored.
        /// </summary>
        public static void Recycle<T>(T item) where T : class, IPoolItem {

            if (item == null || item.inPool == true) return;
            Push(GetPool(item.GetType()), item);

        }

        public static void Clear() {

            pools.Clear();

        }

        private static Stack<object> GetPool(Type type) {

            if (pools.TryGetValue(type, out var pool) == false) {

                pool = new Stack<object>();
                pools.Add(type, pool);

            }

            return pool;

        }

        private static void Push(Stack<object> pool, object item) {

            if (item is IPoolItem poolItem) {

                poolItem.inPool = true;
                poolItem.poolIndex = pool.Count;

            }
            pool.Push(item);

        }

    }

}
