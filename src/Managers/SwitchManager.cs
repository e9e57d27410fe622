/*
 * Installs a ready SwitchSocialPlatform bound to this manager as Unity's active Social platform,
 * switches to offline mode when the network is unreachable, then runs the base AuthManager
 * initialization.
 */
using System.Collections;
using Rewired;
using MW2.Managers.SocialPlatforms;
using UnityEngine.SocialPlatforms;
using System.Collections.Generic;
using System;
using UnityEngine;

namespace MW2.Managers
{
	public class SwitchManager : AuthManager<SwitchManager>
	{
		public override IEnumerator Initialize(Action callback)
		{
			var localPlatform = new SwitchSocialPlatform();
			localPlatform.mono = this;

			var platform = localPlatform;
			platform.SetReady(true);

			Social.Active = platform;

			if (OfflineManager.GetNetworkReachability() == NetworkReachability.NotReachable)
			{
				OfflineManager.SetOfflineMode(true);
			}

			yield return base.Initialize(callback);
		}
	}
}
