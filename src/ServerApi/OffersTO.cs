using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
    /// <summary>
    /// информация о предложениях
    /// </summary>
    public class OffersTO : ModelTO
	{
		/// <summary>
		/// информация о предложениях
		/// </summary>
		public OfferTO[] items;
	
		/// <summary>
		/// One discount offer, identified by clientId, offering heroId while sec is above zero.
		/// </summary>
		public class OfferTO : ModelTO
		{
            /// <summary>
            /// id предложения
            /// </summary>
            public int clientId;
            /// <summary>
            /// время в секундах, пока достуно открытие предложения
            /// </summary>
            public int sec;
            /// <summary>
            /// предложение активировано
            /// </summary>
            public bool activated;
            /// <summary>
            /// id предложенного героя
            /// </summary>
            public int heroId;
		}
	}
}
