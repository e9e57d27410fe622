using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
    /// <summary>
    /// ответ на запрос выбора героя
    /// </summary>
    public class BuyHeroResponseTO : ModelTO
	{
		/// <summary>
		/// Монеты
		/// </summary>
		public int gold;
		/// <summary>
		/// Кристаллы
		/// </summary>
		public int gems;
		/// <summary>
		/// Куплен новый герой, если в сообщении есть структура "item", можно добавить его в профиль
		/// </summary>
		public ProfileResponseTO.HeroClientTO item;
	}
}
