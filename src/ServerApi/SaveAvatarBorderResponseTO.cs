using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
    /// <summary>
    /// ответ на смену рамки аватарки
    /// </summary>
    public class SaveAvatarBorderResponseTO : ModelTO
    {
        /// <summary>
        /// id новой рамки аватара
        /// </summary>
        public int avatarBorderIndex;
    }
}
