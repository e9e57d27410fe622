using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
    /// <summary>
    /// ответ на запрос сообщения на смену имени
    /// </summary>
    public class ProfileNameResponseTO : ModelTO
	{
		/// <summary>
		/// новое имя игрока
		/// </summary>
		public string name;
	}
}
