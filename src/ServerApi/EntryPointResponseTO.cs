using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
    /// <summary>
    /// ответ на запрос адреса сервера для запросов
    /// </summary>
    public class EntryPointResponseTO : ModelTO
	{
		/// <summary>
		/// Url сервера статистики
		/// </summary>
		public string statHost;
		/// <summary>
		/// Url сервера авторизации
		/// </summary>
		public string authHost;
	}
}
