/*
 * Empty base for the avatars screen; everything comes from ProfileContainer.
 */
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Modules;

namespace MW2.UI.Consoles.Profile.Avatars
{
	public class AvatarsScreenBase : global::MW2.UI.Consoles.Profile.ProfileContainer
	{

	}
}
