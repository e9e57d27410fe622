/*
 * Installs a LocalSocialPlatform, marked ready and bound to this manager, as Unity's active Social
 * platform, then runs the base AuthManager initialization.
 */
using System;
using System.Collections;
using Rewired;
using MW2.Managers.SocialPlatforms;
using UnityEngine.SocialPlatforms;
using UnityEngine;

namespace MW2.Managers
{
	public class LocalSocialManager : AuthManager<LocalSocialManager>
	{
		public override IEnumerator Initialize(Action callback)
		{
			LocalSocialPlatform localPlatform = new LocalSocialPlatform();
			localPlatform.mono = this;

			var platform = localPlatform;
			platform.SetReady(true);

			Social.Active = platform;

			return base.Initialize(callback);
		}
	}
}
