using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
    /// <summary>
    /// запрос таблицы лидеров
    /// </summary>
    public class LeaderboardRequestTO : ModelTO
	{
		/// <summary>
		/// id игрока
		/// </summary>
		public long userId;
		/// <summary>
		/// id лиги
		/// </summary>
		public int leagueId;
	}
}
