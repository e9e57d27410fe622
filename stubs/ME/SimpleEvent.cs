// Stand-in for the ME plug-in (ME.Events): listener lists; duplicates allowed, listeners may remove themselves while called.
using System;
using System.Collections.Generic;

namespace ME.Events {

    public abstract class SimpleEventBase {

        private readonly List<Delegate> listeners = new List<Delegate>();

        protected SimpleEventBase() {
            SimpleEventDebug.Track(this);
        }

        internal List<Delegate> GetListeners() => this.listeners;

        protected void Add(Delegate listener) {
            if (listener != null) this.listeners.Add(listener);
        }

        protected void Remove(Delegate listener) {
            var index = this.listeners.LastIndexOf(listener);
            if (index >= 0) this.listeners.RemoveAt(index);
        }

        public void RemoveAllListeners() {
            this.listeners.Clear();
        }

        /// <summary>Copy taken before calling, so a listener may add or remove listeners (itself too).</summary>
        protected Delegate[] Snapshot() => this.listeners.Count == 0 ? Array.Empty<Delegate>() : this.listeners.ToArray();

    }

    public class SimpleEvent : SimpleEventBase {
        public void AddListener(Action listener) => this.Add(listener);
        public void RemoveListener(Action listener) => this.Remove(listener);
        public void Invoke() {
            foreach (var d in this.Snapshot()) ((Action)d).Invoke();
        }
    }

    public class SimpleEvent<T1> : SimpleEventBase {
        public void AddListener(Action<T1> listener) => this.Add(listener);
        public void RemoveListener(Action<T1> listener) => this.Remove(listener);
        public void Invoke(T1 a1) {
            foreach (var d in this.Snapshot()) ((Action<T1>)d).Invoke(a1);
        }
    }

    public class SimpleEvent<T1, T2> : SimpleEventBase {
        public void AddListener(Action<T1, T2> listener) => this.Add(listener);
        public void RemoveListener(Action<T1, T2> listener) => this.Remove(listener);
        public void Invoke(T1 a1, T2 a2) {
            foreach (var d in this.Snapshot()) ((Action<T1, T2>)d).Invoke(a1, a2);
        }
    }

    public class SimpleEvent<T1, T2, T3> : SimpleEventBase {
        public void AddListener(Action<T1, T2, T3> listener) => this.Add(listener);
        public void RemoveListener(Action<T1, T2, T3> listener) => this.Remove(listener);
        public void Invoke(T1 a1, T2 a2, T3 a3) {
            foreach (var d in this.Snapshot()) ((Action<T1, T2, T3>)d).Invoke(a1, a2, a3);
        }
    }

    public class SimpleEvent<T1, T2, T3, T4> : SimpleEventBase {
        public void AddListener(Action<T1, T2, T3, T4> listener) => this.Add(listener);
        public void RemoveListener(Action<T1, T2, T3, T4> listener) => this.Remove(listener);
        public void Invoke(T1 a1, T2 a2, T3 a3, T4 a4) {
            foreach (var d in this.Snapshot()) ((Action<T1, T2, T3, T4>)d).Invoke(a1, a2, a3, a4);
        }
    }

    public class SimpleEvent<T1, T2, T3, T4, T5> : SimpleEventBase {
        public void AddListener(Action<T1, T2, T3, T4, T5> listener) => this.Add(listener);
        public void Invoke(T1 a1, T2 a2, T3 a3, T4 a4, T5 a5) {
            foreach (var d in this.Snapshot()) ((Action<T1, T2, T3, T4, T5>)d).Invoke(a1, a2, a3, a4, a5);
        }
    }

    /// <summary>Every listener of every live event, for the debug console.</summary>
    public static class SimpleEventDebug {

        public struct Item {
            public Delegate action;
        }

        private static readonly List<WeakReference<SimpleEventBase>> events = new List<WeakReference<SimpleEventBase>>();
        private static int pruneAt = 1024;

        internal static void Track(SimpleEventBase e) {
            if (events.Count >= pruneAt) {
                events.RemoveAll(x => x.TryGetTarget(out _) == false);
                pruneAt = Math.Max(1024, events.Count * 2);
            }
            events.Add(new WeakReference<SimpleEventBase>(e));
        }

        public static List<Item> GetActions() {
            var result = new List<Item>();
            foreach (var reference in events) {
                if (reference.TryGetTarget(out var e) == false) continue;
                foreach (var d in e.GetListeners()) result.Add(new Item { action = d });
            }
            return result;
        }

    }

}
