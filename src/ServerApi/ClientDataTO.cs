using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
	/// <summary>
	/// информация о прогрессе игрока по ачивкам и сингле
	/// </summary>
	public class ClientDataTO : ModelTO
	{
		/// <summary>
		/// информация о собранных сундуках в сингле
		/// </summary>
		public CampaignTO campaign;

		/// <summary>
		/// информация о выполненных ачивках
		/// </summary>
		public AwardsTO awards;

		/// <summary>
		/// Completed achievements.
		/// </summary>
		public AchievementsTO achievements;

		/// <summary>
		/// Gathered statistics: total experience and a raw array of stat values.
		/// </summary>
		public CollectedStatisticsTO statistics;


		/// <summary>
		/// Ids of received awards.
		/// </summary>
		public class AwardsTO : ModelTO
		{
			public int[] ids;
		}

		/// <summary>
		/// информация о собранных сундуках в сингле
		/// </summary>
		public class CampaignTO : ModelTO
		{
			/// <summary>
			/// Collected levels per map and per-season progress with the chests already taken.
			/// </summary>
			public ItemTO[] items;
			public SeasonTO[] seasons;

			public class ItemTO : ModelTO
			{
                /// <summary>
                /// список id собранных уровней в карте
                /// </summary>
				public int[] mapIds;
                /// <summary>
                /// количество очков, набранных на этом уровне
                /// </summary>
                public int stars;
			}

			public class SeasonTO : ModelTO
			{
				/// <summary>
				/// id сезона
				/// </summary>
				public int id;
				/// <summary>
				/// Количество очков, набранных в сезоне
				/// </summary>
				public int stars;
				/// <summary>
				/// Chests already collected in this season.
				/// </summary>
				public ChestTO[] chests;
			}

			public class ChestTO : ModelTO
			{
                /// <summary>
                /// id сундука (уникальный для сундуков одного сезона)
                /// </summary>
				public int id;
                /// <summary>
                /// идентификатор сундука
                /// </summary>
                public int clientId;
            }
		}

		// достижения !!! сохраняются в PlayerPrefs "data/achievementsTO"
		public class AchievementsTO : ModelTO
		{
			public Achievement[] achievements;
		
			public class Achievement : ModelTO
			{
				public int achievementId;
			}
		}

		public class CollectedStatisticsTO : ModelTO
		{
			public int experience;
			public float[] stats;
		}
	}
}
