namespace MW2.UI.Menu.NotificationsReceiver
{
    using System;
    using MW2.Managers;
    using MW2.Managers.Notifications;
    using MW2.UI.Menu.NotificationsPopup;
    using UnityEngine.UI.Windows;

    /// <summary>
    /// Window without content that the login screen opens; while it is open it listens for
    /// incoming notifications: when one the notifications popup acts on arrives (a profile merge,
    /// a console action or a warning text) and the popup is not open, it opens the popup, which
    /// handles it.
    /// </summary>
    public class NotificationsReceiverScreen : MenuContainer
    {
        public override void OnInit()
        {
            base.OnInit();

            NotificationsManager.SubscribeForIncoming(this.OnNewNotification);
        }

        public override void OnDeinit(Action callback)
        {
            NotificationsManager.UnsubscribeForIncoming(this.OnNewNotification);

            base.OnDeinit(callback);
        }

        private void OnNewNotification(INotification notification)
        {
            if (notification.IsHidden() == true) return;
            var handled = notification is INotificationProfileMerge || notification is INotificationConsoleAction ||
                (notification is INotificationText && notification.GetPriority() == NotificationPriority.Warning);
            if (handled == false) return;
            if (WindowSystem.FindOpened<NotificationsPopupScreen>() != null) return;

            WindowSystem.Show<NotificationsPopupScreen>();
        }
    }
}
