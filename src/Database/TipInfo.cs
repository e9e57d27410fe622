/*
 * A tip with localized text, optionally limited to specific maps held in a resource container.
 */
using System.Linq;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Plugins.Localization;
using UnityEngine.UI.Windows.Types;

namespace MW2.Database {
    using System;
    using UnityEngine;

    public class TipInfo : DatabaseItem<TipInfo> {
        public ResourcesAutoContainer mapsOnlyContainer;
        [SerializeField]
        private LocalizationKey text;
        [SerializeField]
        public MapBaseInfo[] onMapsOnly {
            get {
                return this.mapsOnlyContainer.GetItems<MapBaseInfo>();
            }
        }
        
        public LocalizationKey GetText() {
            return this.text;
        }

        /// <summary>
        /// An empty map list means no restriction, so the caller's default decides: with no maps
        /// listed, ConstainsMap(m) is false and ConstainsMap(m, true) is true.
        /// </summary>
        public bool ConstainsMap(MapBaseInfo mapInfo, bool returnByDefault = false) {
            if (this.onMapsOnly.Length > 0) {
                return this.onMapsOnly.Contains(mapInfo);
            }

            return returnByDefault;
        }

    }
    
}
