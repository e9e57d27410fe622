using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
    /// <summary>
    /// запрос на смену рамки аватарки
    /// </summary>
    public class SaveAvatarBorderTO : ModelTO
    {
        /// <summary>
        /// id выбранной рамки аватарки
        /// </summary>
        public int avatarBorderIndex;
    }
}
