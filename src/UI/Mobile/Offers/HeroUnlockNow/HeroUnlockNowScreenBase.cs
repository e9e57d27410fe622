/*
 * Base type for this offer; it adds nothing to OffersContainer.
 */
namespace MW2.UI.Mobile.Offers.HeroUnlockNow
{
    public class HeroUnlockNowScreenBase : OffersContainer { }
}
