using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
    /// <summary>
    /// Hero upgrade costs per level: cards, gold and the experience gained.
    /// </summary>
    public class CraftDataTO : ModelTO
	{
		public ItemTO[] heroes;
	
		public class ItemTO : ModelTO
		{
            /// <summary>
            /// значение уровня персонажа его в клиенте
            /// </summary>
            public int level;
            /// <summary>
            /// количество осколков для взаимодействия с уровнем выше текущего
            /// </summary>
            public int cards;
            /// <summary>
            /// цена в монетах для взаимодействия с уровнем выше текущего
            /// </summary>
			public int gold;
            /// <summary>
            /// опыт героя при взаимодействии с уровнем выше текущего
            /// </summary>
			public int exp;
		}
	}
}
