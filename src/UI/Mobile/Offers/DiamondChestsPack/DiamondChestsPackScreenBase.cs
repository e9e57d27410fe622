/*
 * Base type for this offer; it adds nothing to OffersContainer.
 */
namespace MW2.UI.Mobile.Offers.DiamondChestsPack
{
    public class DiamondChestsPackScreenBase : OffersContainer { }
}
