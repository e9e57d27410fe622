using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
    /// <summary>
    /// ответ на запрос сообщения о закрытии рулетки
    /// </summary>
    public class RouletteCloseResponseTO : ModelTO
    {
        /// <summary>
        /// информация о наградах по окончанию игры
        /// </summary>
        public ChestDropResponseTO drop;
    }
}
