namespace MW2.UI.Menu.NotificationsPopup
{
    /// <summary>
    /// Base of the notifications popup.
    /// </summary>
    public class NotificationsPopupScreenBase : MenuContainer
    {
    }
}
