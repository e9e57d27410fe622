namespace MW2 {

    using System;
    using System.Collections.Generic;

    /// <summary>
    /// An int to int lookup filled from a list, e.g. from a point's index to its position in the
    /// module's list. A missing key gives -1.
    /// </summary>
    public class Cache {

        private readonly Dictionary<int, int> values = new Dictionary<int, int>();

        /// <summary>
        /// Replaces the content: every item gives one key and one value from itself and its
        /// position in the list. A repeated key keeps the later value.
        /// </summary>
        public void Fill<T>(IList<T> list, Func<T, int, int> key, Func<T, int, int> value) {

            this.values.Clear();
            for (int i = 0; i < list.Count; ++i) {

                var item = list[i];
                this.values[key(item, i)] = value(item, i);

            }

        }

        public int GetValue(int key) {

            return this.values.TryGetValue(key, out var value) == true ? value : -1;

        }

        public bool IsEmpty() {

            return this.values.Count == 0;

        }

        public void Clear() {

            this.values.Clear();

        }

    }

}
