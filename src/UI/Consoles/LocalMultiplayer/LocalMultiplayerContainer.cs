/*
 * Empty container class over its generated base, adding nothing.
 */
namespace MW2.UI.Consoles.LocalMultiplayer
{
	public class LocalMultiplayerContainer : LocalMultiplayerContainerBase
	{}
}
