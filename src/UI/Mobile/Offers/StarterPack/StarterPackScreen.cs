/*
 * Offer screen whose whole behaviour comes from OffersContainer.
 */
namespace MW2.UI.Mobile.Offers.StarterPack
{
    public class StarterPackScreen : StarterPackScreenBase {}
}
