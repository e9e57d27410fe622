/*
 * Empty base for the after-campaign shop lock tutorial, inheriting everything from
 * TutorialsContainer.
 */
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Flow;
using UnityEngine.UI.Windows.Types;
using UnityEngine.UI.Extensions;

namespace MW2.UI.Mobile.Tutorials.AfterCampaignShopLock
{
	public class AfterCampaignShopLockScreenBase : TutorialsContainer
	{
		
	}
}
