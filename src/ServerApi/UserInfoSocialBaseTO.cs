using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
    /// <summary>
    /// информация об игроке с идентификаторами платформ
    /// </summary>
    public class UserInfoSocialBaseTO : UserInfoBaseTO
	{
		/// <summary>
		/// One identifier per sign-in platform; any of them may be null when the player has no
		/// account there.
		/// </summary>
		public string platformId;
		public string steamId;
		public string appleId;
		public string androidId;
		public string nswitchId;
		public string facebookId;
		/// <summary>
		/// id аватарки
		/// </summary>
		public int avatarIndex;
		/// <summary>
		/// id рамки аватарки
		/// </summary>
		public int avatarBorderIndex;
	}
}
