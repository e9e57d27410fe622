using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
    /// <summary>
    /// информация о сундуках
    /// </summary>
    public class ChestsTO : ModelTO
	{
        // Сундук, который можно получить за просмотр видео
        public FreeTO free;

        /// <summary>
        /// Награда за победы
        /// </summary>
        public WinsTO wins;

		/// <summary>
		/// Слоты определенного размера
		/// </summary>
		public SlotTO[] slots;

		/// <summary>
		/// Число слотов под сундуки (доступно для покупки бесполезных слотов)
		/// </summary>
		public int slotsMax;

		/// <summary>
		/// Список открытых сундуков
		/// </summary>
		public ChestDropResponseTO[] drops;

		/// <summary>
		/// Shared fields for every chest source: free, wins and slot chests.
		/// </summary>
		public class BaseTO : ModelTO
		{
			/// <summary>
			/// id сундука
			/// </summary>
			public int id;
			/// <summary>
			/// сундук готов к открытию
			/// </summary>
			public bool ready;
            /// <summary>
            /// id в клиенте
            /// </summary>
            public int clientId;
        }

        /// <summary>
        /// информация о бесплатном сундуке
        /// </summary>
        public class FreeTO : BaseTO
        {
            /// <summary>
            /// количество просмотров видео для открытия сундука
            /// </summary>
            public int count;
            /// <summary>
            /// количество просмотров видео для появления следующего сундука
            /// </summary>
            public int countMax;
            /// <summary>
            /// секунд до следующего открытия
            /// </summary>
            public int sec;
            /// <summary>
            /// секунд для появления следующего сундука
            /// </summary>
            public int secMax;
        }

        /// <summary>
        /// информация о сундуке, которые получается за победу
        /// </summary>
        public class WinsTO : BaseTO
        {
            /// <summary>
            /// количество сыгранных матчей
            /// </summary>
            public int count;

            /// <summary>
            /// сколько нужно сыграть матчей
            /// </summary>
            public int countMax;

            /// <summary>
            /// секунд до открытия сундука (вычисляется, если количество матчей набирается, а сундук не выдается
            /// </summary>
            public int sec;

            /// <summary>
            /// через сколько секунд выдадут сундук
            /// </summary>
            public int secMax;
        }

        /// <summary>
        /// информация о сундуке в слоте
        /// </summary>
        public class SlotTO : BaseTO
        {
            /// <summary>
            /// id слота
            /// </summary>
            public int slotId;
            /// <summary>
            /// секунд до открытия сундука
            /// </summary>
            public int sec;
            /// <summary>
            /// Всего секунд для открытия
            /// </summary>
            public int secMax;
            /// <summary>
            /// Отсчет времени мог начаться до перезапуска клиента
            /// </summary>
            public bool started;
        }
    }
}
