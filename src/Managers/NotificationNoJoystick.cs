/*
 * Notification text type with no added behaviour.
 */
namespace MW2.Managers {
    
    public class NotificationNoJoystick : Notifications.NotificationText { }

}
