/*
 * Declares an empty container base type and its empty subclass for social screens.
 */
namespace MW2.UI.Social {

    public class SocialContainer : SocialContainerBase {}

    public class SocialContainerBase : Container {}

}
