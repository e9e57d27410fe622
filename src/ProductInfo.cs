using UnityEngine;
using UnityEngine.UI.Windows;

namespace MW2 {
    /// <summary>
    /// Содержит информацию об установленных версиях сборки и т.п.
    /// </summary>
    public static class ProductInfo {
        /// <summary>
        /// Текущая версия сборки игры у пользователя.
        /// </summary>
        public static readonly Version VERSION = new Version(2, 4, 0, "b");
    }
}
