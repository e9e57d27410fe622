/*
 * Base type for this offer; it adds nothing to OffersContainer.
 */
namespace MW2.UI.Mobile.Offers.HeroUpgradeNow
{
    public class HeroUpgradeNowScreenBase : OffersContainer { }
}
