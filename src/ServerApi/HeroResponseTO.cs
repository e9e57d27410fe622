using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
    /// <summary>
    /// информация о героях
    /// </summary>
    public class HeroResponseTO : ModelTO
	{
        /// <summary>
        /// информация о каждом герое (заменяет информацию о всех героя, при каждой свапе) 
        /// </summary>
        public List<Hero> heroes;

        /// <summary>
        /// Герой
        /// </summary>
        public class Hero
		{
            /// <summary>
            /// Id героя на клиенте 
            /// </summary>
            public int clientId;
            /// <summary>
            /// Герой открыт в магазине 
            /// </summary>
            public bool unlocked;
            /// <summary>
            /// Информация о картах 
            /// </summary>
            public int[] souls;
		}
	}
}
