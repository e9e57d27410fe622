/*
 * Platform used without an external service. Its config enables player switching and guest login
 * on failure, and authentication applies the default language, then reports failure at once.
 */
using UnityEngine;
using System;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using UnityEngine.UI.Windows.Animations;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Flow;
using UnityEngine.UI.Windows.Plugins.Localization;
using UnityEngine.UI.Windows.Types;
using UnityEngine.UI.Windows.Utilities;

namespace MW2.Managers.SocialPlatforms {

	public class LocalSocialPlatform : BaseSocialPlatform {

		/// <summary>
		/// Of these overrides, only canChangePlayer and guestLoginOnFail differ from the base
		/// defaults.
		/// </summary>
		public class PlatformConfig : PlatformConfigBase {

			public PlatformConfig() : base() {
				
			}

			public override bool canChangePlayer { get { return true; } }
			public override bool nameSaveByDefault { get { return false; } }
			public override bool guestLoginOnFail { get { return true; } }
			public override bool required { get { return false; } }
			public override bool fallbackToEmailPassword { get { return true; } }
			public override bool settingsShowLanguage { get { return true; } }

		}

		PlatformConfig _config = new PlatformConfig();
		public override PlatformConfigBase config { get { return this._config; } }

		/// <summary>
		/// The callback fires synchronously with false after the first-run language setup.
		/// </summary>
		public override void Authenticate(ILocalUser user, Action<bool> callback) {

			this.TrySetDefaultLanguage();

			// Login local, just directly invoke callback
			callback(false);
		}

	}
	
}
