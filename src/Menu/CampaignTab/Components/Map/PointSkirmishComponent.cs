/*
 * A campaign point for skirmish with a list of difficulty tiers, indexed by the highest complexity
 * the player has completed on this map. Each getter looks up that tier and returns one of its
 * values, and map and hero are chosen at random from the tier's lists.
 */
namespace MW2.Menu.CampaignTab.Components.Map {
	using MW2.Database;
	using MW2.Managers;
	using UnityEngine;
	using UnityEngine.UI.Windows;

	public class PointSkirmishComponent : PointComponent {

		/// <summary>
		/// One tier of the skirmish. complexity is the level checked for completion, aiComplexity
		/// is returned for the opponent, and the tier also holds candidate map ids and heroes with
		/// their levels.
		/// </summary>
		[System.Serializable]
		public struct Item {

			public AIComplexity complexity;
			public AIComplexity aiComplexity;
			public int[] maps;
			public Hero[] heroes;

			[System.Serializable]
			public struct Hero {
				
				public MW2.Database.HeroInfo hero;
				public int level;
				
			}

		};
		public Item[] maps;
		
		public HeroInfo GetHero(CampaignMapInfo mapGroup, out int level) {

			var complexity = CampaignManager.GetMaxCompletedComplexity(mapGroup, this.map);
			// The complexity enum value is used directly as the array index, so maps needs an
			// entry for every value it can return. The tier's heroes array must not be empty.
			var info = this.maps[(int)complexity];
			var hero = info.heroes[Random.Range(0, info.heroes.Length)];
			level = hero.level;
			return hero.hero;

		}

		public int GetMapId(CampaignMapInfo mapGroup) {

			var complexity = CampaignManager.GetMaxCompletedComplexity(mapGroup, this.map);
			var info = this.maps[(int)complexity];
			return info.maps[Random.Range(0, info.maps.Length)];

		}

		public override bool IsCompleted(CampaignMapInfo campaignMapInfo) {

			// The point counts as completed only when every tier's complexity is completed. An
			// empty maps array counts as completed.
			for (int i = 0; i < this.maps.Length; ++i) {
				
				if (CampaignManager.IsCompleted(campaignMapInfo, map, this.maps[i].complexity) == false) {

					return false;
					
				}
				
			}

			return true;

		}

		public AIComplexity GetCurrentComplexity(CampaignMapInfo mapGroup) {

			var complexity = CampaignManager.GetMaxCompletedComplexity(mapGroup, this.map);
			var info = this.maps[(int)complexity];
			return info.complexity;

		}

		public AIComplexity GetCurrentAIComplexity(CampaignMapInfo mapGroup) {

			var complexity = CampaignManager.GetMaxCompletedComplexity(mapGroup, this.map);
			var info = this.maps[(int)complexity];
			return info.aiComplexity;
			
		}

	}

}
