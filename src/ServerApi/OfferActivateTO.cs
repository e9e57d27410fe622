using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
    /// <summary>
    /// запрос на активацию предложения
    /// </summary>
    public class OfferActivateTO : ModelTO
	{
        /// <summary>
        /// id предложения
        /// </summary>
        public int clientId;
        /// <summary>
        /// id предложенного героя
        /// </summary>
        public int heroId;
	}
}
