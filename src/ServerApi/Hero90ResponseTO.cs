using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
    /// <summary>
    /// текущее предложение героев
    /// </summary>
    public class Hero90ResponseTO
	{
		/// <summary>
		/// до какого времени действует предложение
		/// </summary>
		public long tillSec;
		/// <summary>
		/// предложенные герои
		/// </summary>
		public Item[] heroes;

		/// <summary>
		/// Offered hero and its value in the offer.
		/// </summary>
		public class Item
		{
			/// <summary>
			/// id героя
			/// </summary>
			public int heroId;
			public int value;
		}
	}
}
