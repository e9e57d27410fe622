/*
 * A WindowComponent subclass with no members of its own.
 */
using UnityEngine.UI.Windows;

namespace MW2.Menu.CampaignTab.Components.Map
{
	public class FogOfWarComponent : WindowComponent
	{
	}
}
