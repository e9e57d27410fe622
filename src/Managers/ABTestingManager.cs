/*
 * Manager whose late initialization first runs the A/B testing service manager's Initialize
 * coroutine to completion, and only then continues with base late initialization, which receives
 * the callback.
 */
using System;

namespace MW2.Managers {
	using UnityEngine.UI.Windows.Plugins.Localization;

	public class ABTestingManager : BaseManager<ABTestingManager> {

		public override LocalizationKey GetCaption() {
			return new LocalizationKey(string.Format("Managers|{0}", this.GetType().Name));
		}

		public override System.Collections.IEnumerator InitializeLate(Action callback) {

			yield return this.StartCoroutine(UnityEngine.UI.Windows.Plugins.Services.ServiceManager<UnityEngine.UI.Windows.Plugins.ABTesting.ABTesting>.Initialize(null));

			yield return base.InitializeLate(callback);
		}

	}

}
