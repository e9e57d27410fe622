/*
 * Empty Container subclass serving as TutorialWaitForClickScreen's base; it declares no members.
 */
namespace MW2.UI.Other.TutorialWaitForClick
{
	using UnityEngine.UI.Windows;
	using UnityEngine.UI.Windows.Plugins.Flow;
	using UnityEngine.UI.Windows.Plugins.Localization;
	using UnityEngine.UI.Windows.Components;
	using MW2.Database;

	public class TutorialWaitForClickScreenBase : Container
	{
	}
}
