using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
    /// <summary>
    /// ответ на запрос привязки гостевого аккаунта к профилю
    /// </summary>
    public class ProfileMergeResponseTO : ModelTO
	{
		/// <summary>
		/// токен secure-ссылки
		/// </summary>
		public string secureLink;
		/// <summary>
		/// Token returned with the merge, next to the secure link token.
		/// </summary>
		public string token;
	}
}
