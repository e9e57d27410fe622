/*
 * Base class for the open-chest screen that adds nothing to CraftContainer.
 */
namespace MW2.UI.Mobile.Craft.OpenChest
{
	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.UI;
	using UnityEngine.UI.Extensions;
	using UnityEngine.UI.Windows;
    
	#pragma warning disable 109

	public class OpenChestScreenBase : CraftContainer
	{
		
	}
}
