/*
 * Base class for the hint screen that adds nothing to MobileContainer.
 */
namespace MW2.UI.Mobile.Hint
{
	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.UI;
	using UnityEngine.UI.Extensions;
	using UnityEngine.UI.Windows;
    
	#pragma warning disable 109

	public class HintScreenBase : MobileContainer
	{
		
	}
}
