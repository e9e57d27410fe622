/*
 * Adds nothing to ImageComponent; MapComponent keeps these in its cells array.
 */
using UnityEngine.UI.Windows.Components;

namespace MW2.Menu.CampaignTab.Components.Map
{
	public class CellComponent : ImageComponent
    {
    }
}
