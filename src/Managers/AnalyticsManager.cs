/*
 * Starts the analytics service once the game is online. If it is already online, this happens
 * right away; otherwise it happens when the offline manager reports a switch to online mode. Setup
 * stores the device ID on the shared user record, then runs the service's Initialize and
 * InitializeLate coroutines in that order. Base late initialization waits for that setup only in
 * the immediate case.
 */
using System;

namespace MW2.Managers {
	using UnityEngine.UI.Windows.Plugins.Localization;

	public class AnalyticsManager : BaseManager<AnalyticsManager> {

		public override LocalizationKey GetCaption() {
			return new LocalizationKey(string.Format("Managers|{0}", this.GetType().Name));
		}

		public override System.Collections.IEnumerator InitializeLate(Action callback) {

			if (!SocialUtils.IsOfflineMode()) {

				yield return this.StartCoroutine(this.OfflineModeChanged_YIELD(SocialUtils.IsOfflineMode()));

			} else {

				// Removing before adding keeps repeated calls from subscribing the handler twice.
				OfflineManager.onModeChanged -= this.OnOfflineModeChanged;
				OfflineManager.onModeChanged += this.OnOfflineModeChanged;

			}

			yield return base.InitializeLate(callback);
		}

		private void OnOfflineModeChanged(bool offlineMode) {

			// Only a switch to online starts analytics; going offline does nothing here.
			if (offlineMode == false) {

				this.StartCoroutine(this.OfflineModeChanged_YIELD(offlineMode));

			}

		}

		private System.Collections.IEnumerator OfflineModeChanged_YIELD(bool offlineMode) {

			var user = UnityEngine.UI.Windows.UserInfo.User.instance;
			user.id2 = SocialUtils.GetDeviceID();

			yield return this.StartCoroutine(UnityEngine.UI.Windows.Plugins.Services.ServiceManager<UnityEngine.UI.Windows.Plugins.Analytics.Analytics>.Initialize(null));
			yield return this.StartCoroutine(UnityEngine.UI.Windows.Plugins.Services.ServiceManager<UnityEngine.UI.Windows.Plugins.Analytics.Analytics>.InitializeLate(null));

		}

	}

}
