namespace MW2.UI.Mobile.NoInternet
{
    /// <summary>
    /// Layout base for the no-connection screen.
    /// </summary>
    public class NoInternetScreenBase : MobileContainer { }
}
