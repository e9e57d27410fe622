// Stand-in for C5's TreeDictionary: a map kept ordered by key, with range lookups and range removal.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace C5 {

    public class TreeDictionary<K, V> : IEnumerable<KeyValuePair<K, V>> {

        private readonly List<KeyValuePair<K, V>> items = new List<KeyValuePair<K, V>>();
        private readonly IComparer<K> comparer = Comparer<K>.Default;

        /// <summary>Values in key order.</summary>
        public IEnumerable<V> Values => this.items.Select(x => x.Value);

        public bool Contains(K key) {
            var index = this.LowerBound(key);
            return index < this.items.Count && this.comparer.Compare(this.items[index].Key, key) == 0;
        }

        /// <summary>Throws if the key is already there.</summary>
        public void Add(K key, V value) {
            var index = this.LowerBound(key);
            if (index < this.items.Count && this.comparer.Compare(this.items[index].Key, key) == 0) {
                throw new System.ArgumentException("Key already in the dictionary");
            }
            this.items.Insert(index, new KeyValuePair<K, V>(key, value));
        }

        public void Clear() => this.items.Clear();

        /// <summary>Entries with bot &lt;= key &lt; top, in key order.</summary>
        public IEnumerable<KeyValuePair<K, V>> RangeFromTo(K bot, K top) {
            var from = this.LowerBound(bot);
            var to = this.LowerBound(top);
            return to > from ? this.items.GetRange(from, to - from) : new List<KeyValuePair<K, V>>();
        }

        /// <summary>Removes the entries with key &gt;= bot.</summary>
        public void RemoveRangeFrom(K bot) {
            var from = this.LowerBound(bot);
            this.items.RemoveRange(from, this.items.Count - from);
        }

        /// <summary>Removes the entries with key &lt; top.</summary>
        public void RemoveRangeTo(K top) {
            this.items.RemoveRange(0, this.LowerBound(top));
        }

        public IEnumerator<KeyValuePair<K, V>> GetEnumerator() => this.items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();

        /// <summary>Index of the first entry whose key is not below key.</summary>
        private int LowerBound(K key) {
            int lo = 0, hi = this.items.Count;
            while (lo < hi) {
                var mid = (lo + hi) >> 1;
                if (this.comparer.Compare(this.items[mid].Key, key) < 0) lo = mid + 1;
                else hi = mid;
            }
            return lo;
        }

    }

}
