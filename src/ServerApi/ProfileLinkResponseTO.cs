using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
    /// <summary>
    /// ответ на запрос выбора информации об игроке
    /// </summary>
    public class ProfileLinkResponseTO : ModelTO
	{
		/// <summary>
		/// список профилей
		/// </summary>
		public ProfileTO[] profiles;
	
		/// <summary>
		/// Short summary of one profile found for the linked account.
		/// </summary>
		public class ProfileTO
		{
			/// <summary>
			/// id игрока
			/// </summary>
			public long userId;
			/// <summary>
			/// имя игрока
			/// </summary>
			public string name;
			/// <summary>
			/// Опыт игрока
			/// </summary>
			public int exp;
			/// <summary>
			/// рейтинг
			/// </summary>
			public int rating;
		}
	}
}
