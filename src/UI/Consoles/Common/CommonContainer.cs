/*
 * Empty subclass of CommonContainerBase that adds no members.
 */
namespace MW2.UI.Consoles.Common
{
	using MW2.UI.Consoles;
	using UnityEngine.UI.Windows;
	using UnityEngine.UI.Windows.Modules;
	using UnityEngine.UI.Windows.Components;

	public class CommonContainer : CommonContainerBase
	{
	}
}
