using System;
using System.Collections;
using System.Collections.Generic;

namespace Assets.Tools.Utils {

    /// <summary>
    /// Pools of plain objects, one per type. Spawn hands out a pooled object (or a new one) and
    /// Despawn gives it back: an IPoolable is released and a list is cleared first, so a spawned
    /// object always comes back empty. Safe to use from several threads.
    /// </summary>
    public static class ClassPool {

        private static class Pool<T> where T : class {

            public static readonly Stack<T> items = new Stack<T>();

        }

        /// <summary>
        /// constructor makes the object when the pool is empty; without it the default
        /// constructor is used.
        /// </summary>
        public static T Spawn<T>(Func<T> constructor = null) where T : class, new() {

            lock (Pool<T>.items) {

                if (Pool<T>.items.Count > 0) return Pool<T>.items.Pop();

            }

            return constructor != null ? constructor() : new T();

        }

        public static void Despawn<T>(this T item) where T : class {

            if (item == null) return;

            var poolable = item as IPoolable;
            if (poolable != null) poolable.Release();

            var list = item as IList;
            if (list != null) list.Clear();

            lock (Pool<T>.items) {

                // A second Despawn of the same object must not put it in the pool twice.
                if (Pool<T>.items.Contains(item) == false) Pool<T>.items.Push(item);

            }

        }

    }

}
