namespace Assets.Tools.Utils {

    public static class TypeUtils {

        /// <summary>
        /// Java's String.hashCode of text: h = 31 * h + c over its UTF-16 units, wrapping in 32
        /// bits; 0 for an empty or null text. The database keys its items by this hash of the
        /// type's full name, e.g. "a" gives 97 and "ab" gives 3105.
        /// </summary>
        public static int GetJavaHash(string text) {

            var hash = 0;
            if (text == null) return hash;
            unchecked {

                for (int i = 0; i < text.Length; ++i) {

                    hash = 31 * hash + text[i];

                }

            }
            return hash;

        }

    }

}
