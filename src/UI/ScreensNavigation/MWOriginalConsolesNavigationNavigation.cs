namespace MW2.UI.ScreensNavigation
{
    /// <summary>
    /// Flow ids of the consoles screens reachable from the episode selection (the same ids the
    /// other consoles flows use).
    /// </summary>
    public enum MWOriginalConsolesNavigationNavigation
    {
        MainConsole = 252,
        CampaignMap = 258,
        CampaignVideo = 260,
    }
}
