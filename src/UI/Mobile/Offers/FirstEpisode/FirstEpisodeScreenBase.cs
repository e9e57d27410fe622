/*
 * Base type for this offer; it adds nothing to OffersContainer.
 */
namespace MW2.UI.Mobile.Offers.FirstEpisode
{
    public class FirstEpisodeScreenBase : OffersContainer { }
}
