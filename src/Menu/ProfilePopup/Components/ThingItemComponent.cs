namespace MW2.Menu.ProfilePopup.Components
{
    /// <summary>
    /// Desktop profile cell of one profile thing; it behaves as the mobile cell.
    /// </summary>
    public class ThingItemComponent : MW2.UI.Mobile.Profile.Things.Components.ThingItemComponent
    {
    }
}
