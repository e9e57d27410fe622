/*
 * Base type for offer windows; it adds nothing to MobileContainer.
 */
namespace MW2.UI.Mobile.Offers
{
    public class OffersContainerBase : MobileContainer { }
}
