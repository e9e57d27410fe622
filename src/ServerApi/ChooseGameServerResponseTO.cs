using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
    /// <summary>
    /// ответ на запрос выбора игрового сервера
    /// </summary>
    public class ChooseGameServerResponseTO : ModelTO
	{
		/// <summary>
		/// тип сервера (один, если true, смесь, если false)
		/// </summary>
		public bool isLike;
		/// <summary>
		/// Host игрового сервера
		/// </summary>
		public string host;
		/// <summary>
		/// Порт игрового сервера
		/// </summary>
		public int port;
	}
}
