/*
 * Base class for the start-chest screen that adds nothing to CraftContainer.
 */
namespace MW2.UI.Mobile.Craft.StartChest
{
	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.UI;
	using UnityEngine.UI.Extensions;
	using UnityEngine.UI.Windows;
    
	#pragma warning disable 109

	public class StartChestScreenBase : CraftContainer
	{
		
	}
}
