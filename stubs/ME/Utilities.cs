// Stand-in for the ME plug-in: asynchronous step sequences and small helpers.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ME {

    public static class Utilities {

        /// <summary>
        /// Calls each(item, done) for every item, then callback once every item called done. By default an item
        /// starts only after the previous one called done; in parallel all items start at once.
        /// </summary>
        public static void CallInSequence<T>(Action callback, IEnumerable<T> collection, Action<T, Action> each, bool parallel = false) {
            var items = collection == null ? new List<T>() : collection.ToList();
            if (parallel == false) {
                CallNext(callback, items, each, 0);
                return;
            }

            var left = items.Count;
            if (left == 0) {
                callback?.Invoke();
                return;
            }
            foreach (var item in items) {
                var done = false;
                each.Invoke(item, () => {
                    if (done == true) return;
                    done = true;
                    if (--left == 0) callback?.Invoke();
                });
            }
        }

        public static void CallInSequence<T>(Action callback, Action<T, Action> each, IEnumerable<T> collection) {
            CallInSequence(callback, collection, each);
        }

        /// <summary>The items given in place; with waitPrevious each one waits for the previous one's done.</summary>
        public static void CallInSequence<T>(this Action callback, bool waitPrevious, Action<T, Action> each, params T[] items) {
            CallInSequence(callback, items, each, waitPrevious == false);
        }

        private static void CallNext<T>(Action callback, List<T> items, Action<T, Action> each, int index) {
            if (index >= items.Count) {
                callback?.Invoke();
                return;
            }
            var done = false;
            each.Invoke(items[index], () => {
                if (done == true) return;
                done = true;
                CallNext(callback, items, each, index + 1);
            });
        }

        /// <summary>The first T on the object itself or on one of its parents, or the default.</summary>
        public static T FindReferenceParent<T>(this GameObject gameObject) {
            for (var transform = gameObject == null ? null : gameObject.transform; transform != null; transform = transform.parent) {
                var component = transform.gameObject.GetComponent<T>();
                if (component != null) return component;
            }
            return default;
        }

        /// <summary>One key for a pair of ints: x in the high half, y in the low half.</summary>
        public static long GetHash(int x, int y) => ((long)x << 32) | (uint)y;

    }

}
