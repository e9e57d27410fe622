using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
    /// <summary>
    /// запрос на выбор информации об игроке
    /// </summary>
    public class ProfileLinkTO : ModelTO
	{
		/// <summary>
		/// id игрока в системе авторизации  
		/// </summary>
		public string uid;

		/// <summary>
		/// id игрока
		/// </summary>
		public long userId;

        // идентификатор устройства, чтобы при вызове с устройства сбрасывать игроку dvNotify
        public string duid;
    }
}
