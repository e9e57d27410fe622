using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
    /// <summary>
    /// информация об игре сингла
    /// </summary>
    public class CampaignGameTO : ModelTO
	{
		/// <summary>
		/// id игры в сингле
		/// </summary>
		public int game;
		/// <summary>
		/// Количество очков игры
		/// </summary>
		public int stars;
	}
}
