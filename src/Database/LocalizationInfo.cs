/*
 * Database record pairing a target filter with a host and a path, which GetUrl joins with a slash.
 */
using UnityEngine.UI.Windows;

namespace MW2.Database {
	public class LocalizationInfo : DatabaseItem<LocalizationInfo> {

		public TargetPreferences filter;

		public string host;
		public string url;

		public string GetUrl() {

			return string.Format("{0}/{1}", this.host, this.url);

		}

	}
}
