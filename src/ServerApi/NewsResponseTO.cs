using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
    /// <summary>
    /// ответ на запрос информации об мероприятиях
    /// </summary>
    public class NewsResponseTO : ModelTO
	{
		/// <summary>
		/// информация об мероприятиях
		/// </summary>
		public NewsResponseItemTO[] items;
	}
}
