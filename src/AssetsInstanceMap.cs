using System.Collections.Generic;

namespace MW2 {

    /// <summary>
    /// Tells whether two references stand for the same asset: the same object, or objects equal
    /// by their own Equals (database items compare by id, so a copy of an item matches its
    /// original). Two nulls count as the same.
    /// </summary>
    public static class AssetsInstanceMap {

        public static bool IsInstance<T>(T instance, T asset) where T : class {

            if (ReferenceEquals(instance, asset) == true) return true;
            return instance != null && asset != null && instance.Equals(asset);

        }

        /// <summary>
        /// False for a null list.
        /// </summary>
        public static bool IsInstanceOfAny<T>(T instance, IEnumerable<T> assets) where T : class {

            if (assets == null) return false;
            foreach (var asset in assets) {

                if (AssetsInstanceMap.IsInstance(instance, asset) == true) return true;

            }
            return false;

        }

    }

}
