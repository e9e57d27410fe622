using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
    /// <summary>
    /// Награда за очки лиги
    /// </summary>
    public class AwardTO : ModelTO
	{
		/// <summary>
		/// id награды 
		/// </summary>
		public int awardId;
	}
}
