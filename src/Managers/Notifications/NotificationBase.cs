using System;

namespace MW2.Managers.Notifications
{
	/// <summary>
	/// A notification's common state. lifetime is the time it lives in seconds (0 or below:
	/// forever); Update counts it down, GetLifetime gives what is left.
	/// </summary>
	public class NotificationBase : INotification
	{
		public long id;
		public long timestamp;
		public bool isNew;
		public float lifetime;
		public NotificationPriority priority;

		private float elapsed;
		private bool hidden;
		private Action<INotification> onClose;

		public long GetId()
		{
			return this.id;
		}

		public long GetTimestamp()
		{
			return this.timestamp;
		}

		public bool IsNew()
		{
			return this.isNew;
		}

		public void SetRead()
		{
			this.isNew = false;
		}

		public void Hide()
		{
			this.hidden = true;
		}

		public void Show()
		{
			this.hidden = false;
		}

		public bool IsHidden()
		{
			return this.hidden;
		}

		public float GetLifetime()
		{
			return this.lifetime - this.elapsed;
		}

		public float GetLifetimeMax()
		{
			return this.lifetime;
		}

		public void Update(float deltaTime)
		{
			this.elapsed += deltaTime;
		}

		public NotificationPriority GetPriority()
		{
			return this.priority;
		}

		public void SetOnCloseCallback(Action<INotification> callback)
		{
			this.onClose = callback;
		}

		public void RaiseOnCloseCallback()
		{
			if (this.onClose != null)
			{
				this.onClose(this);
			}
		}
	}
}
