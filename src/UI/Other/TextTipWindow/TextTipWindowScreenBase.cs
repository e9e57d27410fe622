/*
 * Empty Container subclass serving as TextTipWindowScreen's base; it declares no members.
 */
namespace MW2.UI.Other.TextTipWindow
{
	using MW2.Managers;
	using UnityEngine.UI.Windows;
	using UnityEngine.UI.Windows.Plugins.Flow;
	using UnityEngine.UI.Windows.Plugins.Localization;
	using UnityEngine.UI.Windows.Components;

	public class TextTipWindowScreenBase : Container
	{
	}
}
