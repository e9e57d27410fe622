using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
    /// <summary>
    /// сообщение о результате игр в сингле 
    /// </summary>
    public class CampaignGamesTO : ModelTO
	{
		/// <summary>
		/// данные сингла
		/// </summary>
		public List<CampaignGameTO> items;
	}
}
