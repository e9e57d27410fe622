/*
 * Empty Container subclass that SocialsNewScreen derives from; it adds no members.
 */
namespace MW2.UI.Other.SocialsNew
{
	using UnityEngine.UI.Windows;
	using UnityEngine.UI.Windows.Plugins.Flow;
	using UnityEngine.UI.Windows.Plugins.Localization;
	using UnityEngine.UI.Windows.Components;
	using MW2.Database;

	public class SocialsNewScreenBase : Container
	{
	}
}
