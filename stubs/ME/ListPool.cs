// Stand-in for the ME plug-in: pools of reusable lists.
using System.Collections.Generic;

namespace ME {

    public abstract class ListPoolBase {

        private static readonly List<ListPoolBase> pools = new List<ListPoolBase>();

        protected static void Register(ListPoolBase pool) => pools.Add(pool);

        protected abstract void Clear();

        /// <summary>Drops every pooled list of every element type.</summary>
        public static void Destroy() {
            foreach (var pool in pools) pool.Clear();
        }

    }

    public sealed class ListPool<T> : ListPoolBase {

        private static readonly Stack<List<T>> free = new Stack<List<T>>();

        static ListPool() {
            Register(new ListPool<T>());
        }

        private ListPool() { }

        protected override void Clear() => free.Clear();

        /// <summary>Always an empty list.</summary>
        public static List<T> Get() => free.Count > 0 ? free.Pop() : new List<T>();

        public static void Release(List<T> list) {
            if (list == null) return;
            list.Clear();
            free.Push(list);
        }

    }

}
