/*
 * Base type for this offer; it adds nothing to OffersContainer.
 */
namespace MW2.UI.Mobile.Offers.StarterPack
{
    public class StarterPackScreenBase : OffersContainer {}
}
