/*
 * Base type for the level-up screen; it adds nothing to MobileContainer.
 */
namespace MW2.UI.Mobile.NewLevel
{
    public class NewLevelScreenBase : MobileContainer { }
}
