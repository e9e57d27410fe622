using System;
using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
	/// <summary>
	/// настройки сундуков
	/// </summary>
	public class ChestDataTO : ModelTO
	{
		/// <summary>
		/// цена удаления оставшегося времени в секундах
		/// </summary>
		public int gemSeconds;

		/// <summary>
		/// Video-related chest settings, in seconds and number of charges.
		/// </summary>
		public int videoSeconds;
		public int videoCharges;
        /// <summary>
        /// цена зарядки сундука в кристаллах за 1% (округляется вверх)
        /// </summary>
        public float chargeGems;

		/// <summary>
		/// Storage limits for the free, wins and slot chest sources.
		/// </summary>
		public Capacity capacity;

		public Chest[] chests;


		public class Chest : ModelTO
		{
			/// <summary>
			/// уникальный id
			/// </summary>
			public int id;
			/// <summary>
			/// локализуемый ключ
			/// </summary>
			public string key;
			/// <summary>
			/// время открытия в часах
			/// </summary>
			public float hours;
            /// <summary>
            /// информация о выдаче монет
            /// </summary>
			public Range gold;
            /// <summary>
            /// информация о выдачи осколков
            /// </summary>
			public Chance souls;
            /// <summary>
            /// информация о выдаче карт
            /// </summary>
			public Cards cards;
            /// <summary>
            /// информация о выдаче кристаллов
            /// </summary>
			public Chance gems;
            /// <summary>
            /// Случайность где редкие выпадают в среднем на x таймвзводы (пока она не используется)
            /// </summary>
			public int onceIn;
            /// <summary>
            /// зависимость шанса сундука от кубков игрока
            /// </summary>
            public float[] leagueWeight;
		}
        /// <summary>
        /// Ограничения на размеры хранилищ сундуков (0 у бесплатного сундука - размер не ограничен)
        /// </summary>
        public class Capacity : ModelTO
        {
            /// <summary>
            /// Ограничение слота бесплатного сундука (0 - не ограничен)
            /// </summary>
            public int free;
            /// <summary>
            /// Ограничение слота сундука за победы
            /// </summary>
            public int wins;
            /// <summary>
            /// Колиество слотов на хранение сундуков по умолчанию
            /// </summary>
            public int slots;
        }

        /// <summary>
        /// Диапазон значений
        /// </summary>
		public class Range : ModelTO
		{
          /// <summary>
          /// Inclusive bounds are assumed by callers; min should not exceed max.
          /// </summary>
          public int min;
          public int max;
		}

        /// <summary>
        /// Количество карт для выдачи
        /// </summary>
		public class Cards : Range
		{
            /// <summary>
            /// количество выпадающих карт одного героя
            /// </summary>
            public Range kind;
		}

        /// <summary>
        /// Информация о шансе выдачи одного типа
        /// </summary>
		public class Chance : Range
		{
            /// <summary>
            /// Шанс выдачи в процентах
            /// </summary>
            public int chance;
        }
    }
}
