using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
    /// <summary>
    /// ответ на запрос сообщения об окончании рулетки
    /// </summary>
    public class RouletteSpinResponseTO : ModelTO
    {
        /// <summary>
        /// индекс остановки рулетки
        /// </summary>
        public int index;
        /// <summary>
        /// шаг рулетки
        /// </summary>
        public int step;
        /// <summary>
        /// Кристаллы
        /// </summary>
        public int gems;
        /// <summary>
        /// Кристаллы за следующую рулетку
        /// </summary>
        public int nextGems;
    }
}
