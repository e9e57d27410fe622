/*
 * Display data for MonoBehaviour database items: a localized title and description plus three icon
 * resources. DatabaseServerMonoItemInfo adds a server client id. GetIcon loads the Sprite for the
 * requested size through ResourceAuto and falls back to the normal icon when that is null.
 */
using UnityEngine;
using UnityEngine.UI.Windows;
using MW2;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.Database {
	public class DatabaseServerMonoItemInfo<T>: DatabaseMonoItemInfo<T> where T : MonoBehaviour {

		[Header("Server Client ID")]
		public int clientId;

	}

	public class DatabaseMonoItemInfo<T>: DatabaseMonoItem<T> where T : MonoBehaviour {
		
		[Header("Info")]
		public LocalizationKey title;
		public LocalizationKey description;

		[Header("Icons")]
		public ResourceAuto iconSmallResource;
		public ResourceAuto iconResource;
		public ResourceAuto iconLargeResource;

        public Sprite iconSmall { get { return iconSmallResource.GetDirectRef<Sprite>(); } }
        public Sprite icon { get { return iconResource.GetDirectRef<Sprite>(); } }
        public Sprite iconLarge { get { return iconLargeResource.GetDirectRef<Sprite>(); } }
        
        public Sprite GetIcon(IconSize size) {

            Sprite result = null;

            switch (size) {

                case IconSize.Small: result = this.iconSmall; break;
                case IconSize.Normal: result = this.icon; break;
                case IconSize.Large: result = this.iconLarge; break;

            }

            // No per-platform icon sets are checked here; for example, Small with no small sprite
            // returns icon.
            if (result == null) return this.icon;

            return result;

        }

	}

}
