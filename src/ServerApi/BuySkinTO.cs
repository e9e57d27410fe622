using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
    /// <summary>
    /// запрос на покупку скина
    /// </summary>
    public class BuySkinTO : ModelTO
	{
		/// <summary>
		/// id героя
		/// </summary>
		public int heroId;
		/// <summary>
		/// id скина
		/// </summary>
		public string skinId;
	}
}
