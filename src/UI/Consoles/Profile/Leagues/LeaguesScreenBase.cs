/*
 * Empty base for the leagues screen; everything comes from ProfileContainer.
 */
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Modules;

namespace MW2.UI.Consoles.Profile.Leagues
{
	public class LeaguesScreenBase : global::MW2.UI.Consoles.Profile.ProfileContainer
	{

	}
}
