using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
    /// <summary>
    /// запрос на покупку героя
    /// </summary>
    public class BuyHeroTO : ModelTO
	{
		/// <summary>
		/// id героя
		/// </summary>
		public int heroId;
	}
}
