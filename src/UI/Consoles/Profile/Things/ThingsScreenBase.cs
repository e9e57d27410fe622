/*
 * Base type for the things screen, inheriting the profile container.
 */
namespace MW2.UI.Consoles.Profile.Things {
    
    public class ThingsScreenBase : ProfileContainer {}

}
