using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
    /// <summary>
    /// базовая информация об игроке
    /// </summary>
    public class UserInfoBaseTO : ModelTO
	{
		/// <summary>
		/// id игрока
		/// </summary>
		public long userId;
		/// <summary>
		/// имя игрока
		/// </summary>
		public string name;
		/// <summary>
		/// опыт игрока
		/// </summary>
		public int exp;
		/// <summary>
		/// текущая лига
		/// </summary>
		public int leagueIndex;
		/// <summary>
		/// Place and rating within the current league, paired with leagueIndex.
		/// </summary>
		public int leaguePlace;
		public int leagueRating;
		/// <summary>
		/// лучшая достигнутая лига
		/// </summary>
		public int bestLeagueIndex;
		/// <summary>
		/// Place and rating at the best league reached, paired with bestLeagueIndex.
		/// </summary>
		public int bestLeaguePlace;
		public int bestLeagueRating;
	}
}
