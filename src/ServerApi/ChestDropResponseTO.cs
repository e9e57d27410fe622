using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
    /// <summary>
    /// информация о наградах в сундуке
    /// </summary>
    public class ChestDropResponseTO : ModelTO
	{
		/// <summary>
		/// количество монет
		/// </summary>
		public int gold;
		/// <summary>
		/// количество кристаллов
		/// </summary>
		public int gems;
		/// <summary>
		/// полученные осколки
		/// </summary>
		public CardTO souls;
		/// <summary>
		/// полученные карты
		/// </summary>
		public CardTO[] cards;


		/// <summary>
		/// информация о полученных картах
		/// </summary>
		public class CardTO : ModelTO
		{
			/// <summary>
			/// id героя 
			/// </summary>
			public int heroId;
			/// <summary>
			/// id скилла
			/// </summary>
			public int skillId;
			/// <summary>
			/// количество полученных карт
			/// </summary>
			public int count;
		}
    }
}
