using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
    /// <summary>
    /// запрос на получение сундуков кампании
    /// </summary>
    public class CampaignChestTO : ModelTO
	{
		/// <summary>
		/// id сезона
		/// </summary>
		public int seasonId;
		/// <summary>
		/// id сундука
		/// </summary>
		public int id;
	}
}
