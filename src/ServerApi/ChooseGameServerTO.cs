using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
    /// <summary>
    /// запрос на выбора игрового сервера
    /// </summary>
    public class ChooseGameServerTO : ModelTO
	{
		/// <summary>
		/// тип игры (PVP, PVE и т.д.)
		/// </summary>
		public int matcher;
		/// <summary>
		/// id карты
		/// </summary>
		public int mapId;
		/// <summary>
		/// игровой режим
		/// </summary>
		public int mode;
		/// <summary>
		/// Условие победы
		/// </summary>
		public int winMode;
		/// <summary>
		/// сборка (из бита)
		/// </summary>
		public int conditions;
		/// <summary>
		/// Группа (пока не используем. Сделано для пати)
		/// </summary>
		public string group;
		/// <summary>
		/// Колиество игроков
		/// </summary>
		public int playersCount;
		/// <summary>
		/// id выбранного персоонажа
		/// </summary>
		public int heroClientId;
}
}
