using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
    /// <summary>
    /// запрос на смену имени
    /// </summary>
    public class ProfileNameTO : ModelTO
	{
		/// <summary>
		/// имя пользователя то сервере может запросить заменить на дефолтное
		/// </summary>
		public string name;

        /// <summary>
        /// Имя не менялось явным образом пользователем, ответ будет без сообщения
        /// </summary>
        public bool silent;
    }
}
