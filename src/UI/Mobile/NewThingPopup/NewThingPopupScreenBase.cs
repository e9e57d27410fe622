namespace MW2.UI.Mobile.NewThingPopup
{
    /// <summary>
    /// Layout base for the new-item popup.
    /// </summary>
    public class NewThingPopupScreenBase : MobileContainer { }
}
