/*
 * Empty class chain placing SingleContainer under TvOSContainer without adding behaviour.
 */
namespace MW2.UI.TvOS.Single
{
    public class SingleContainer : SingleContainerBase { }

    public class SingleContainerBase : TvOSContainer { }
}
