// Stand-in for the ME plug-in: a dictionary that keeps insertion order and gives index access.
using System.Collections;
using System.Collections.Generic;

namespace ME {

    public class SimpleDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>> {

        private readonly List<TKey> keys;
        private readonly List<TValue> values;
        private readonly Dictionary<TKey, int> indexes;

        /// <summary>binWidth is the initial capacity.</summary>
        public SimpleDictionary(int binWidth = 4, IEqualityComparer<TKey> comparer = null) {
            this.keys = new List<TKey>(binWidth);
            this.values = new List<TValue>(binWidth);
            this.indexes = new Dictionary<TKey, int>(binWidth, comparer ?? EqualityComparer<TKey>.Default);
        }

        public int Count => this.keys.Count;

        public IReadOnlyList<TKey> Keys => this.keys;

        public IReadOnlyList<TValue> Values => this.values;

        public TValue this[TKey key] {
            get => this.values[this.indexes[key]];
            set {
                if (this.indexes.TryGetValue(key, out var index) == true) {
                    this.values[index] = value;
                } else {
                    this.Add(key, value);
                }
            }
        }

        public void Add(TKey key, TValue value) {
            this.indexes.Add(key, this.keys.Count);
            this.keys.Add(key);
            this.values.Add(value);
        }

        public bool ContainsKey(TKey key) => this.indexes.ContainsKey(key);

        /// <summary>A null key is never held: false.</summary>
        public bool TryGetValue(TKey key, out TValue value) {
            if (key != null && this.indexes.TryGetValue(key, out var index) == true) {
                value = this.values[index];
                return true;
            }
            value = default;
            return false;
        }

        public int IndexOf(TKey key) => this.indexes.TryGetValue(key, out var index) == true ? index : -1;

        public TKey GetKeyAt(int index) => this.keys[index];

        public TValue GetValueAt(int index) => this.values[index];

        public KeyValuePair<TKey, TValue> GetAt(int index) => new KeyValuePair<TKey, TValue>(this.keys[index], this.values[index]);

        public bool Remove(TKey key) {
            if (this.indexes.TryGetValue(key, out var index) == false) return false;
            this.RemoveAt(index);
            return true;
        }

        /// <summary>Later entries move down by one, keeping their order.</summary>
        public void RemoveAt(int index) {
            this.indexes.Remove(this.keys[index]);
            this.keys.RemoveAt(index);
            this.values.RemoveAt(index);
            for (int i = index; i < this.keys.Count; ++i) this.indexes[this.keys[i]] = i;
        }

        public void Clear() {
            this.keys.Clear();
            this.values.Clear();
            this.indexes.Clear();
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() {
            for (int i = 0; i < this.keys.Count; ++i) yield return new KeyValuePair<TKey, TValue>(this.keys[i], this.values[i]);
        }

        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();

    }

}
