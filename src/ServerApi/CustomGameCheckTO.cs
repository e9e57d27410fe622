using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
    /// <summary>
    /// запрос на проверку в созданная игра на оффлайн сервере
    /// </summary>
    public class CustomGameCheckTO : ModelTO
	{
		/// <summary>
		/// id комнаты
		/// </summary>
		public long roomId;
		/// <summary>
		/// id приглашневнного в кастомную игру
		/// </summary>
		public string customInvitedUserId;
	}
}
