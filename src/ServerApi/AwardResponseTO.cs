using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
    /// <summary>
    /// ответ на запрос получения награды
    /// </summary>
    public class AwardResponseTO : ModelTO
	{
		/// <summary>
		/// количество монет
		/// </summary>
		public int gold;
		/// <summary>
		/// количество кристаллов
		/// </summary>
		public int gems;
	}
}
