/*
 * Empty Container subclass that UserTipWindowScreen derives from.
 */
namespace MW2.UI.Other.UserTipWindow
{
	using UnityEngine.UI.Windows;

	public class UserTipWindowScreenBase : Container
	{
	}
}
