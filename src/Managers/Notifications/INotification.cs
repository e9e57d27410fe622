/*
 * Notification contract covering id and timestamp, read state, visibility, a lifetime with its
 * maximum, per-frame Update and priority; a close callback is stored by SetOnCloseCallback and
 * fired by RaiseOnCloseCallback.
 */
using System;
using MW2.Database;
using MW2.UI.Menu.MultiplayerCustomTab;
using UnityEngine;

namespace MW2.Managers.Notifications
{
	/// <summary>
	/// Byte priority from Default 0 to Warning 2.
	/// </summary>
	public enum NotificationPriority : byte
	{
		Default = 0,
		Notice  = 1,
		Warning = 2,
	}

	public interface INotification
	{
		long                GetId();
		long                GetTimestamp();
		bool                IsNew();
		void                SetRead();
		void                Hide();
		void                Show();
		bool                IsHidden();
		float               GetLifetime();
		float               GetLifetimeMax();
		void                Update(float deltaTime);
		NotificationPriority GetPriority();
		
		void SetOnCloseCallback(Action<INotification> callback);
		void RaiseOnCloseCallback();
	}
}
