/*
 * Empty base for the soul shop popup; it adds no members to MobileContainer.
 */
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Flow;
using UnityEngine.UI.Windows.Types;
using UnityEngine.UI.Extensions;
using MW2.Managers.SocialPlatforms;

namespace MW2.UI.Mobile.ShopSoulPopup
{
	public class ShopSoulPopupScreenBase : MobileContainer
	{
		
	}
}
