/*
 * Brings up the game data system during manager initialization. It sets the version from the
 * product info, asks the system to load its cache and polls each frame until it reports ready. It
 * then starts the service asynchronously without waiting, and hands the callback to base
 * initialization.
 */
using System;
using System.Collections;

namespace MW2.Managers {
	using Assets.Scripts.ProfilerTools;
	using UnityEngine.UI.Windows.Plugins.Localization;

	public class GameDataManager : BaseManager<GameDataManager> {

		public override LocalizationKey GetCaption() {
			return new LocalizationKey(string.Format("Managers|{0}", this.GetType().Name));
		}

		public override System.Collections.IEnumerator Initialize(Action callback) {

			UnityEngine.UI.Windows.Plugins.GameData.GameDataSystem.SetVersion(ProductInfo.VERSION);

			var sampleId = GameProfiler.BeginWatch("GameDataSystem TryToLoadCache");

			UnityEngine.UI.Windows.Plugins.GameData.GameDataSystem.TryToLoadCache();
			while (UnityEngine.UI.Windows.Plugins.GameData.GameDataSystem.IsReady() == false) yield return 0;
			UnityEngine.UI.Windows.Plugins.Services.ServiceManager<UnityEngine.UI.Windows.Plugins.GameData.GameDataSystem>.InitializeAsync(null);

			yield return base.Initialize(callback);
		}

	}

}
