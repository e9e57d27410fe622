/*
 * Base type for the statistic screen, inheriting the profile container.
 */
namespace MW2.UI.Consoles.Profile.Statistic {
    
    public class StatisticScreenBase : ProfileContainer {}

}
