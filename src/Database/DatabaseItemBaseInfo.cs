/*
 * Adds display data to database items: a localized title, three icon sizes loaded through
 * ResourceAuto, and optional per-platform icon sets. GetIcon on DatabaseItemBaseInfo first asks
 * WindowSystem for the current runtime platform and uses the first IconItem that lists it.
 * Otherwise it picks its own icon of the requested size, falling back to the normal icon when that
 * is null.
 */
using System;
using UnityEngine;
using UnityEngine.UI.Windows;
using MW2;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.Database {
    /// <summary>
    /// One platform-specific set of three icon resources, serializable so it can be edited as an
    /// array element.
    /// </summary>
    [Serializable]
    public class IconItem {

        public RuntimePlatform[] platforms;
        public ResourceAuto iconSmallResource;
        public ResourceAuto iconResource;
        public ResourceAuto iconLargeResource;

        public Sprite iconSmall { get { return iconSmallResource.GetDirectRef<Sprite>(); } }
        public Sprite icon { get { return iconResource.GetDirectRef<Sprite>(); } }
        public Sprite iconLarge { get { return iconLargeResource.GetDirectRef<Sprite>(); } }

        /// <summary>
        /// Linear scan that returns true on the first matching platform, and false when none match
        /// or the array is empty.
        /// </summary>
        public bool IsValid(RuntimePlatform platform) {

            for (int i = 0; i < this.platforms.Length; ++i) {

                if (this.platforms[i] == platform) return true;

            }

            return false;

        }

        public Sprite GetIcon(IconSize size) {

            Sprite result = null;

            switch (size) {

                case IconSize.Small: result = this.iconSmall; break;
                case IconSize.Normal: result = this.icon; break;
                case IconSize.Large: result = this.iconLarge; break;

            }

            // A missing small or large sprite, or a size outside the three cases, falls back to
            // the normal icon, which may itself be null.
            if (result == null) return this.icon;

            return result;

        }

    }

	public class DatabaseItemBaseInfo<T>: DatabaseItem<T> where T : ScriptableObject {

		[Header("Info")]
		public LocalizationKey title;
        public IconItem[] iconsPerPlatform;
        
		[Header("Icons")]
		[ResourceType(typeof(Sprite))]
		public ResourceAuto iconSmallResource;
		[ResourceType(typeof(Sprite))]
		public ResourceAuto iconResource;
		[ResourceType(typeof(Sprite))]
		public ResourceAuto iconLargeResource;

        public Sprite iconSmall { get { return iconSmallResource.GetDirectRef<Sprite>(); } }
        public Sprite icon { get { return iconResource.GetDirectRef<Sprite>(); } }
        public Sprite iconLarge { get { return iconLargeResource.GetDirectRef<Sprite>(); } }

        public Sprite GetIcon(IconSize size = IconSize.Normal) {

            if (this.iconsPerPlatform != null) {

                var platform = WindowSystem.GetCurrentRuntimePlatform();
                // Array order sets priority: the first set listing the platform wins. Its own
                // fallback then applies even if this item's top-level icons are set.
                for (int i = 0; i < this.iconsPerPlatform.Length; ++i) {

                    if (this.iconsPerPlatform[i].IsValid(platform) == true) {

                        return this.iconsPerPlatform[i].GetIcon(size);

                    }

                }

            }

            Sprite result = null;

            switch (size) {

                case IconSize.Small: result = this.iconSmall; break;
                case IconSize.Normal: result = this.icon; break;
                case IconSize.Large: result = this.iconLarge; break;

            }

            if (result == null) return this.icon;

            return result;

        }

	}

    public class DatabaseItemResourceBaseInfo<T>: DatabaseItem<T> where T : ScriptableObject {

        [Header("Info")]
        public LocalizationKey title;

        [Header("Icons")]
        [SerializeField]
        public ResourceAuto iconSmall;
        [SerializeField]
        public ResourceAuto icon;
        [SerializeField]
        public ResourceAuto iconLarge;

        /// <summary>
        /// Hands back the ResourceAuto reference itself instead of a Sprite; for example, Large
        /// with iconLarge unset returns icon.
        /// </summary>
        public ResourceAuto GetIcon(IconSize size) {

            ResourceAuto result = null;

            switch (size) {

                case IconSize.Small: result = this.iconSmall; break;
                case IconSize.Normal: result = this.icon; break;
                case IconSize.Large: result = this.iconLarge; break;

            }

            if (result == null) return this.icon;

            return result;

        }

    }

	/// <summary>
	/// Adds a localized description on top of the title and icons it inherits.
	/// </summary>
	public class DatabaseItemInfo<T>: DatabaseItemBaseInfo<T> where T : ScriptableObject {

		[Header("Description")]
		public LocalizationKey description;
		
	}

}
