using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
	/// <summary>
	/// Настройка выдачи сундуков из сезонов
	/// </summary>
	public class CampaignSeasonDataTO : ModelTO
	{
		/// <summary>
		/// Per-season chest thresholds: a chest is given once the season's stars reach its stars
		/// value.
		/// </summary>
		public SeasonTO[] seasons;
	
		public class SeasonTO : ModelTO
		{
			public int id;
			public ChestTO[] chests;
			public int stars;
		}

		public class ChestTO : ModelTO
		{
            /// <summary>
            /// id сундука
            /// </summary>
            public int id;
            /// <summary>
            /// clientId сундука (логика выдачи сундука находится в клиенте)
            /// </summary>
            public int clientId;
            /// <summary>
            /// количество очков, при которых выдается сундук
            /// </summary>
            public int stars;
        }
	}
}
