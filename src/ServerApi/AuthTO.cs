using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
    /// <summary>
    /// Request body for signing in; only the fields that match the chosen authType are expected to
    /// be filled, and api is preset to the protocol level from Constants.
    /// </summary>
    public class AuthTO : ModelTO
	{
		// Идентификатор клиента
		// Setting = "Client"
		public string client;
		// Идетификатор версии клиента
		// Setting = "VersionId"
		public int versionId;
		// Метод входа пользователя в игру
		// StaticValue = "EMAIL"
		public byte authType;
		// токен secure-ссылки
		public string secureLink;
		// Отпечаток устройства
		public string duid;
		// идентификатор пользователя в системе авторизации
		public string accessId;
		// Авторизационный токен
		public string accessToken;
		// адрес электронной почты
		public string email;
		// пароль
		public string password;
		// ключ разработчика
		// Setting = "DevKey"
		public int devKey;
		// идентификатор нэтив-устройства (GUID)
		public string guid;
		// Язык для сообщений об ошибках и т.д.
		// Setting = "SysLang"
		public int sysLang;
		// Платформа
		// Setting = "Platform"
		public string platform;
		// ид маркета
		// Setting = "Market"
		public string market;
		// информация о устройстве
		// Setting = "DeviceInfo"
		public string deviceInfo;
		// Рекламный идентификатор девайса(используется только для процессинга!!!)
		public string adId;
		// версия API
		public int api = Constants.API_LEVEL;

		/// <summary>
		/// Метод входа пользователя в игру
		/// </summary>
		public enum AuthType : byte
		{
			/// <summary>
			/// Values are sent as the byte in authType, so existing numbers must not be renumbered
			/// or reused; add new methods at the end.
			/// </summary>
			GUEST = 0,
			EMAIL = 1,
			FB = 2,
			VK = 3,
			ACCESS_ID = 4,
			STEAM = 5,
			PSN = 6,
			APPLE = 7,
			SECURE_LINK = 8,
			SWITCH = 9,
		}
	}
}
