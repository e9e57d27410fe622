/*
 * Base type for this offer; it adds nothing to OffersContainer.
 */
namespace MW2.UI.Mobile.Offers.BuySeasonPack
{
    public class BuySeasonPackScreenBase : OffersContainer { }
}
