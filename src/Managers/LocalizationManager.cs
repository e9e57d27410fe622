/*
 * Picks the localization source for this build and starts the localization system with it. A
 * record whose filter targets specific platforms and is valid wins. Failing that, any record that
 * runs on any target or is valid is taken. With neither, every record is logged and initialization
 * throws. The chosen record's URL is written into the loaded localization settings before the
 * cache is loaded and polled until ready.
 */
using System;

namespace MW2.Managers {
	using Assets.Scripts.ProfilerTools;
	using MW2.Database;
	using MW2.Database.Managers;
	using UnityEngine.UI.Windows;
	using UnityEngine.UI.Windows.Plugins.Localization;

	public class LocalizationManager : BaseManager<LocalizationManager> {

		private LocalizationInfo info;
		private LocalizationSettings targetSettings;

		public override LocalizationKey GetCaption() {
			return new LocalizationKey(string.Format("Managers|{0}", this.GetType().Name));
		}

		private bool Validate(LocalizationInfo info) {

			if (info == null) return false;

			var result = true;
			result &= (info.filter.GetRunOnAnyTarget() == false);
			// After the previous line, result is true only for filters not set to run on any
			// target, so this also requires IsValid to be true. When result is already false, it
			// stays false whatever IsValid returns.
			result &= (info.filter.IsValid() == result);

			return result;

		}

		public override System.Collections.IEnumerator Initialize(Action callback) {

			var sampleId = GameProfiler.BeginWatch("LocalizationInfo GetFilteredFirst");

			this.info = DatabaseManager.GetFilteredFirst<LocalizationInfo>(x => {

				return this.Validate(x);

			});

			if (this.info == null) {

				this.info = DatabaseManager.GetFilteredFirst<LocalizationInfo>(x => {

					return x.filter.GetRunOnAnyTarget() || x.filter.IsValid() == true;

				});

			}

			if (this.info == null) {

				GameLog.LogError("LocalizationManager error:");

				var allInfos = DatabaseManager.GetFiltered<LocalizationInfo>();
				foreach (var item in allInfos) GameLog.LogErrorFormat("{0}, {1}", item.name, item.filter.IsValid(), item);

				throw new System.NullReferenceException("Localization Manager info file not found");
			}

			// The loaded settings asset has its url overwritten, so the localization system
			// fetches from the chosen record's host.
			this.targetSettings = WindowSystemResources.Load<LocalizationSettings>("MW2.Modules/Localization/LocalizationSettings");
			this.targetSettings.url = this.info.GetUrl();

			UnityEngine.UI.Windows.Plugins.Localization.LocalizationSystem.TryToLoadCache();
			while (UnityEngine.UI.Windows.Plugins.Localization.LocalizationSystem.IsReady() == false) {

				yield return 0;

			}
			UnityEngine.UI.Windows.Plugins.Services.ServiceManager<UnityEngine.UI.Windows.Plugins.Localization.LocalizationSystem>.InitializeAsync(null);

			yield return base.Initialize(callback);
		}

	}

}
