using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
    /// <summary>
    /// запрос на смену аватарки
    /// </summary>
    public class SaveAvatarTO : ModelTO
	{
		/// <summary>
		/// id выбранной аватарки
		/// </summary>
		public int avatarIndex;
	}
}
