/*
 * UI component contract that sets an avatar and its border together, each by an integer id.
 */
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.ServerApi;
using MW2.UI.Components;
using MW2.User;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Localization;
using Object = System.Object;

namespace MW2.UI.Components
{
	public interface IUserAvatar
	{
		void SetAvatar(int avatarId, int avatarBorderId);
	}
}
