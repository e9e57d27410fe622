/*
 * Main menu tab contract with select and deselect notifications.
 */
using MW2.Gameplay;
using MW2.Managers.Notifications;
using MW2.Managers.SocialPlatforms;
using MW2.UI.Components;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.MainMenu.Components
{
	public interface ITabComponent
	{
		void OnSelect();
		void OnDeselect();
	}
}
