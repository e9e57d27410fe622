namespace MW2 {

    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A lookup filled from a list: every item gives one key and one value from itself and its
    /// position in the list. A missing key gives the value type's default.
    /// </summary>
    public class Cache<TKey, TValue> {

        private readonly Dictionary<TKey, TValue> values = new Dictionary<TKey, TValue>();

        /// <summary>
        /// Replaces the content. A repeated key keeps the later value.
        /// </summary>
        public void Fill<T>(IList<T> list, Func<T, int, TKey> key, Func<T, int, TValue> value) {

            this.values.Clear();
            for (int i = 0; i < list.Count; ++i) {

                var item = list[i];
                this.values[key(item, i)] = value(item, i);

            }

        }

        public TValue GetValue(TKey key) {

            return this.values.TryGetValue(key, out var value) == true ? value : default(TValue);

        }

    }

}
