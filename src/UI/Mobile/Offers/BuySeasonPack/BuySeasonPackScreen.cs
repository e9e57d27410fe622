/*
 * Offer screen whose whole behaviour comes from OffersContainer.
 */
namespace MW2.UI.Mobile.Offers.BuySeasonPack
{
    public class BuySeasonPackScreen : BuySeasonPackScreenBase { }
}
