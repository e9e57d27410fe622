using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
    /// <summary>
    /// запрос на получение адреса сервера для запросов
    /// </summary>
    public class EntryPointTO : ModelTO
	{
		/// <summary>
		/// название отрисовщика клиента
		/// </summary>
		public string client;
		/// <summary>
		/// название ключа разработчика для доступа к данным из инспектора
		/// </summary>
		public int devKey;
		/// <summary>
		/// язык, для локализациии ошибок и сообщений
		/// </summary>
		public int sysLang;
		/// <summary>
		/// платформа отрисовщика
		/// </summary>
		public string platform;
		/// <summary>
		/// идентификатор маркета
		/// </summary>
		public string market;
		/// <summary>
		/// информация об устройстве 
		/// </summary>
		public string deviceInfo;
		/// <summary>
		/// версия API
		/// </summary>
		public int api = Constants.API_LEVEL;
	}
}
