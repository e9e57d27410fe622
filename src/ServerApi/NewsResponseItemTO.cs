using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
    /// <summary>
    /// информация о мероприятии
    /// </summary>
    public class NewsResponseItemTO : ModelTO
	{
		/// <summary>
		/// Обязательные язки локализации (Any для любого)
		/// </summary>
		public string[] includeLocalizations;

		/// <summary>
		/// Запрешенные языки локализации (Any для любого)
		/// </summary>
		public string[] excludeLocalizations;

		/// <summary>
		/// Порядок сортировки (если -1, будет посчитан на клиенте, как порядковый номер пришедшей информации)
		/// </summary>
		public int seenIndex;

		/// <summary>
		/// Загружать картиник через WWW или брать из Assets
		/// </summary>
		public bool imageWebRequest;

		/// <summary>
		/// Ключ для загрузки картинки, актуален, если imageWebRequest == false 
		/// </summary>
		public string imagePath;

		/// <summary>
		/// Заголовок.
		/// </summary>
		public string header;

		/// <summary>
		/// Строка даты.
		/// </summary>
		public string date;

		/// <summary>
		/// Сроки были/ Сроки истекли.
		/// </summary>
		public string text;

		/// <summary>
		/// Подпись кнопки перехода на вкладку
		/// </summary>
		public string buttonTab;
		/// <summary>
		/// Подпись кнопки информации
		/// </summary>
		public string buttonMore;

		/// <summary>
		/// Ссылка загрузки подробной информации
		/// </summary>
		public string showMoreLink;

        /// <summary>
        /// Баковое голосование
        /// </summary>
        public bool bakerVoting;

		/// <summary>
		/// Время создания
		/// </summary>
		public long createTs;

		/// <summary>
		/// Индекс вкладки для кнопки перехода
		/// </summary>
		public int openTabIndex = -1;

		/// <summary>
		/// Индекс подвкладки для кнопки перехода
		/// </summary>
		public int openSubTabIndex = -1;

		/// <summary>
		/// id карты кампании, к которой переходит кнопка
		/// </summary>
		public int campaignCenterToMapId = -1;
	}
}
