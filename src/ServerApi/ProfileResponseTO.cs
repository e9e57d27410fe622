using MW2.ServerApi.Gifts;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
    /// <summary>
    /// информация об игроке
    /// </summary>
    public class ProfileResponseTO : UserInfoSocialBaseTO
	{
		/// <summary>
		/// информация о заданиях
		/// </summary>
		public List<TaskTO> tasks;

        /// <summary>
        /// Дедлайн получения выполненных заданий
        /// </summary>
        public long dailyTaskDeadlineTs;

		/// <summary>
		/// Имя не задано пользователем
		/// </summary>
		public bool nameIsDefault;

		/// <summary>
		/// информация о флагах
		/// </summary>
		public int flags;

		//Дата и время создания профиля
		public long createTs;

		/// <summary>
		/// вариант тестирования
		/// </summary>
		public int testVariant;

		/// <summary>
		/// Platform reported for this profile.
		/// </summary>
		public string platform;

		// информация о соц. сети
		public ProfileSocialsTO socials;

		// информация о звездах
		public int stars;
		// информация о монетах
		public int gold;
		// информация о кристаллах
		public int gems;

        // Слоты под сундуки, которые можно купить
        public ChestsTO chests; 

        /// <summary>
        /// информация о сундуках
        /// </summary>
        public List<CargoTO> cargoes;

		/// <summary>
		/// id выбранного героя
		/// </summary>
		public int heroClientId;

        /// <summary>
        /// информация о героях
        /// </summary>
        public List<HeroClientTO> heroes;

        /// <summary>
        /// статистика пользователя
        /// </summary>
		public StatisticTO stat;

        /// <summary>
        /// список id предложений со скидкой
        /// </summary>
        public OffersTO offers;

		/// <summary>
		/// текущее предоставленное предложение на сервере
		/// </summary>
		public Hero90ResponseTO hero90;

		// information about things
		public ThingsTO things;

		// Текущий заряд
		public int energy;
		// Заряд
		public int energyMax;
		// Секунд до заряда
		public int energySec;
		// Секунд до до подзарядки заряда за видео
		public int energyChargeSec;

		// Список разблокированных аватарок
		public int[] availableAvatars;

        // Список разблокированных фонов
        public int[] availableAvatarBorders;

        // Данные клиента в текущей кампании
        public ClientDataTO data;

        /// <summary>
        /// Owned item ids.
        /// </summary>
        public class InventoryTO : ModelTO
		{
			public int[] itemIds;
		}

		/// <summary>
		/// Video charging state for one hero, counted in views and seconds.
		/// </summary>
		public class ChargesTO : ModelTO
		{
            /// <summary>
            /// текущее количество просмотров видео, чтобы получить полную зарядку 
            /// </summary>
            public int count;
            /// <summary>
            /// сколько просмотров видео надо смотреть, чтобы полность зарядиться 
            /// </summary>
            public int countMax;
            /// <summary>
            /// секунд до подзарядки заряда на 1%
            /// </summary>
            public int sec;
            /// <summary>
            /// времени за подзарядку 100% на 1% (сколько секунд необходимо, чтобы просмотреть все видео)
            /// </summary>
            public int secMax;
            /// <summary>
            /// секунд до подарядки до максимального за NANO (полная подзарядка сундука)
            /// </summary>
            public int secUnlim;
		}

		/// <summary>
		/// информация о герое клиента 
		/// </summary>
		public class HeroClientTO : ModelTO
		{
			/// <summary>
			/// id героя в клиенте, можно генерить из id скина и level 
			/// </summary>
			public int clientId;
			/// <summary>
			/// уровень героя 
			/// </summary>
			public int level;
			/// <summary>
			/// id скина героя 
			/// </summary>
			public int skinIndex;
			/// <summary>
			/// id скина Постройки
			/// </summary>
			public int skinBuildingIndex;
            /// <summary>
            /// информация о статистике по всем играм за одного персонажа
            /// </summary>
            public StatisticTO stat;
			/// <summary>
			/// Количество карт 
			/// </summary>
			public int[] cards;
			/// <summary>
			/// информация о зарядке 
			/// </summary>
			public ChargesTO charges;
			/// <summary>
			/// информация о осколках 
			/// </summary>
			public int souls;
		}

		/// <summary>
		/// Game counts, series and battle time, used for the whole profile and per hero.
		/// </summary>
		public class StatisticTO : ModelTO
		{
			/// <summary>
			/// количество игр 
			/// </summary>
			public int gameCount;
			/// <summary>
			/// количество побед 
			/// </summary>
			public int victoryCount;
            /// <summary>
            /// серия побед 
            /// </summary>
            public int victorySeries;
            /// <summary>
            /// серия поражений 
            /// </summary>
            public int defeatSeries;
            /// <summary>
            /// часов проведено в сражениях 
            /// </summary>
            public int hoursInBattle;
		}

		/// <summary>
		/// Информация о заданиях пользователя
		/// </summary>
		public class TaskTO : ModelTO
		{
			/// <summary>
			/// ид клиента
			/// </summary>
			public int clientId;

			/// <summary>
			/// На случай если несколько пользователей в одной сессионной игре
			/// </summary>
			public bool inOneSession;

			/// <summary>
			/// Ежедневное задание заканчивается в полночь
			/// </summary>
			public bool isDaily;

			/// <summary>
			/// Достаточно выполнить однажды
			/// </summary>
			public bool isOnce;

			/// <summary>
			/// награда в золоте
			/// </summary>
			public int awardGold;

			/// <summary>
			/// сколько нужно выполнить
			/// </summary>
			public int needCount;

			/// <summary>
			/// в процессе выполнения
			/// </summary>
			public int currentCount;

			/// <summary>
			/// минимальное количество очков опыта, для зачета выполнения задачи
			/// </summary>
			public int minExperience;

			/// <summary>
			/// список id героев, которые могут выполнить задачу
			/// </summary>
			public int[] heroClientIds;

			/// <summary>
			/// задание заблокировано
			/// </summary>
			public bool locked;
		}
	}
}
