/*
 * Base type for the replays screen, inheriting the profile container.
 */
namespace MW2.UI.Consoles.Profile.Replays {
    
    public class ReplaysScreenBase : ProfileContainer {}

}
