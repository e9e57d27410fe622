namespace MW2.UI.Other.UserTipWindow
{
	using MW2.UI.Windows;
	using UnityEngine.UI.Windows;

	/// <summary>
	/// Empty base type for the user tip screen.
	/// </summary>
	public class UserTipWindowScreenBase : Container
	{
	}
}
