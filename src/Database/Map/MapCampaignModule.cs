/*
 * Holds campaign data for a map: a map-group reference, a complexity mask that defaults to All,
 * and two hero lists. The hero lists are stored in ResourcesAutoContainer fields and converted
 * through GetItems/SetItems on every get and set.
 */
using MW2.Database;
using MW2.Database.Map;
using MW2.Gameplay.Scene;
using MW2.Managers;
using UnityEngine.UI.Windows;

namespace MW2.Database.Map
{
	public class MapCampaignModule : MapModuleBase
	{
		public ResourceAuto mapGroupResource;
		public MapBaseInfo mapGroup { get { return this.mapGroupResource.GetDirectRef<MapBaseInfo>(); } }

		public ResourcesAutoContainer allHeroesContainer;
		public HeroInfo[] allHeroes
		{
			get { return this.allHeroesContainer.GetItems<HeroInfo>(); }
			set { this.allHeroesContainer.SetItems<HeroInfo>(value); }
		}
		public ResourcesAutoContainer availavleHeroesContainer;
		public HeroInfo[] availableHeroes
		{
			get { return this.availavleHeroesContainer.GetItems<HeroInfo>(); }
			set { this.availavleHeroesContainer.SetItems<HeroInfo>(value); }
		}

		[BitMask(typeof(AIComplexitySupport))]
		public AIComplexitySupport availableComplexity = AIComplexitySupport.All;
	}
}
