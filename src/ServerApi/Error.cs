using System;
using UnityEngine.UI.Windows.Plugins.Localization;
using UnityEngine.UI.Windows.Plugins.Flow;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
	/// <summary>
	/// Описание ошибки (полученной от сервера)
	/// </summary>
	public class Error
	{
		/// <summary>
		/// код ошибки
		/// </summary>
		public ErrorCode code;
		/// <summary>
		/// локализованный ключ ошибки
		/// </summary>
		public string key;
		/// <summary>
		/// Описание ошибки
		/// </summary>
		public string text;
		/// <summary>
		/// Объект ошибки
		/// </summary>
		public string obj;

		/// <summary>
		/// Получить локализованный ключ ошибки
		/// </summary>
		/// <returns></returns>
		public LocalizationKey GetLocalizationKey()
		{
			// Builds "Errors|" plus the key with dots turned into "|"; for example key "auth.bad"
			// gives "Errors|auth|bad". Without a key, the enum name of code is used.
			return new LocalizationKey(string.Format("Errors|{0}", key == null ? code.ToString() : key.Replace('.', '|')));
		}
	}
}
