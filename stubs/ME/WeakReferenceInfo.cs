// Stand-in for the ME plug-in: a registry of weakly held objects that counts the live ones by type, for the debug console.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ME {

    public static class WeakReferenceInfo {

        public struct TypeCount {
            public string type;
            public int count;
        }

        private struct Entry {
            public WeakReference reference;
            public string type;
            public long order;
        }

        private static readonly List<Entry> entries = new List<Entry>();
        private static long order;
        private static int pruneAt = 4096;
        private static long battleStart = long.MaxValue;
        private static Dictionary<string, int> saved = new Dictionary<string, int>();

        public static void Register<T>(T obj) where T : class => Register((object)obj);

        /// <summary>Registering an object whose type is named Battle starts a new battle for GetAliveBattleTypes.</summary>
        public static void Register(object obj) {
            if (obj == null) return;
            var type = obj.GetType();
            if (type.Name == "Battle") battleStart = order;
            if (entries.Count >= pruneAt) {
                entries.RemoveAll(x => x.reference.IsAlive == false);
                pruneAt = Math.Max(4096, entries.Count * 2);
            }
            entries.Add(new Entry { reference = new WeakReference(obj), type = type.FullName, order = order++ });
        }

        public static List<TypeCount> GetAliveTypes() => Count(long.MinValue);

        /// <summary>Live objects registered since the last battle began.</summary>
        public static List<TypeCount> GetAliveBattleTypes() => Count(battleStart);

        /// <summary>Keeps the current counts for CompareTypenames.</summary>
        public static void Save() {
            saved = GetAliveTypes().ToDictionary(x => x.type, x => x.count);
        }

        /// <summary>Change of each type's live count since Save, changed types only.</summary>
        public static List<TypeCount> CompareTypenames() {
            var now = GetAliveTypes().ToDictionary(x => x.type, x => x.count);
            var result = new List<TypeCount>();
            foreach (var type in now.Keys.Union(saved.Keys).OrderBy(x => x, StringComparer.Ordinal)) {
                now.TryGetValue(type, out var current);
                saved.TryGetValue(type, out var before);
                if (current != before) result.Add(new TypeCount { type = type, count = current - before });
            }
            return result;
        }

        private static List<TypeCount> Count(long from) {
            entries.RemoveAll(x => x.reference.IsAlive == false);
            return entries.Where(x => x.order >= from)
                .GroupBy(x => x.type)
                .Select(x => new TypeCount { type = x.Key, count = x.Count() })
                .OrderByDescending(x => x.count).ThenBy(x => x.type, StringComparer.Ordinal)
                .ToList();
        }

    }

}
