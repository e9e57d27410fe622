/*
 * Adds no members to CarouselComponent; all behaviour is inherited.
 */
using UnityEngine.UI.Windows.Components;

namespace MW2.Menu.CampaignTab.Components.Map
{
	public class MoviesComponent : CarouselComponent
	{
	}
}
