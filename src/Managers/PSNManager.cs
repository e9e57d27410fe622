/*
 * Tracks a PlayStation Network account name, id and ready flag plus a cache of avatar textures
 * keyed by PSN id, reached through static helpers on the singleton instance. Initialize clears the
 * private initialized flag before running the base setup. GetAvatar returns null unless
 * registration and that flag both hold and the id is non-empty; only then does it consult the
 * cache.
 */
using System.Collections;
using Rewired;
using System;
using UnityEngine;
using MW2.Managers.SocialPlatforms;
using System.Collections.Generic;
using MW2.ServerApi;

namespace MW2.Managers
{
	public class PSNManager : BaseManager<PSNManager>
	{
		private bool _initialized = false;
		private Dictionary<string, Texture2D> avatars = new Dictionary<string, Texture2D>();

		public string accountName = null;
		public ulong accountId = 0;
		public bool isReady = false;

		public static bool initialized
		{
			get
			{
				// The && short-circuits, so instance is never read while the manager is
				// unregistered.
				return IsRegistered() && instance._initialized;
			}
		}

		public override IEnumerator Initialize(Action callback)
		{
			_initialized = false;
			return base.Initialize(callback);
		}

		public void LateUpdate()
		{
		}

		public static string GetUsername()
		{
			// With no account name, the fallback is the word Warlord followed by the server user
			// id of local profile 0 on the active social platform.
			if (instance.accountName == null)
			{
				return string.Format("Warlord{0}", SocialUtils.GetActive().GetLocalProfile(0).serverUserId);
			}

			return instance.accountName;
		}

		public static void SetPadColor(Color32 playerColor)
		{
		}

		public static bool IsLoggedOn()
		{
			return false;
		}

		public static void Login(Action<ResponseData<AuthResponseTO>> onResponse)
		{
		}

		public static Texture2D GetAvatar(string psnId)
		{
			if (!initialized)
			{
				return null;
			}

			if (string.IsNullOrEmpty(psnId))
			{
				return null;
			}

			return instance.GetAvatar_INTERNAL(psnId);
		}

		private Texture2D GetAvatar_INTERNAL(string psnId)
		{
			string key = psnId;
			Texture2D tex = null;

			// On a miss TryGetValue leaves tex null, so both paths return the lookup result;
			// nothing is loaded into the cache here.
			if (avatars.TryGetValue(key, out tex))
			{
				return tex;
			}

			return tex;
		}
	}
}
