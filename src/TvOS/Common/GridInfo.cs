/*
 * Serializable data for grid menus: a list holds item entries, each with an image resource, a
 * localized caption, enabled and online-only flags, and a group id defaulting to 1.
 */
using MW2.Database;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Animations;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.TvOS.Common {
    [System.Serializable]
    public class GridItemInfo {

        public ResourceAuto resource;
        public LocalizationKey caption;
        public bool enabled;
        public bool requiredOnline;
        public int groupId = 1;

    }

    [System.Serializable]
    public class GridListInfo {

        public GridItemInfo[] items;

    }
}
