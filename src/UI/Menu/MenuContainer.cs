namespace MW2.UI.Menu
{
    /// <summary>
    /// Shared base of the menu popups (chat, new league, new thing, campaign to multiplayer).
    /// </summary>
    public class MenuContainer : Container
    {
    }
}
