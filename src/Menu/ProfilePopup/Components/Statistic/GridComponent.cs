namespace MW2.Menu.ProfilePopup.Components.Statistic
{
    /// <summary>
    /// Statistics grid of the desktop profile panel; it behaves as the mobile one.
    /// </summary>
    public class GridComponent : MW2.UI.Mobile.Profile.Statistics.Components.StatisticGridComponent
    {
    }
}
