namespace MW2.UI.Mobile.Common.Settings
{
    /// <summary>
    /// Base between the mobile settings screen and the shared container.
    /// </summary>
    public class SettingsScreenBase : CommonContainer
    {
    }
}
