using MW2.ServerApi.Gifts;
using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
    /// <summary>
    /// ответ на запрос сообщения о новой рулетке (перед игрой)
    /// </summary>
    public class RouletteResponseTO : ModelTO
    {
        /// <summary>
        /// элементы, на которых останавливается стрелка
        /// </summary>
        public CargoTO[] cargoes;
    }
}
