using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
    /// <summary>
    /// запрос на открытие сундука
    /// </summary>
    public class OpenChestTO : ModelTO
	{
		/// <summary>
		/// id сундука
		/// </summary>
		public long id;
        /// <summary>
        /// открыть сундук за кристаллы
        /// </summary>
        public bool byGems;
    }
}
