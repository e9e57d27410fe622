/*
 * Base type for the news screen; it adds nothing to MobileContainer.
 */
namespace MW2.UI.Mobile.NewNews
{
    public class NewNewsScreenBase : MobileContainer { }
}
