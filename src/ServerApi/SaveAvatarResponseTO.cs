using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
    /// <summary>
    /// ответ на смену аватарки
    /// </summary>
    public class SaveAvatarResponseTO : ModelTO
	{
		/// <summary>
		/// id нового аватара
		/// </summary>
		public int avatarIndex;
	}
}
