/*
 * Empty class chain deriving TvOSContainer from the shared Container type.
 */
namespace MW2.UI.TvOS
{
    public class TvOSContainer : TvOSContainerBase { }

    public class TvOSContainerBase : Container { }
}
