using UnityEngine;

namespace MW2.ServerApi
{
    /// <summary>
    /// Push-сообщение об изменении списка друзей
    /// </summary>
    public class FriendPushTO : ModelTO
	{
		/// <summary>
		/// Тип списка, который изменился, могуь быть:  ChatMemberListFriends или ChatMemberListFriends
		/// </summary>
		public int listType;

		/// <summary>
		/// Массив UID игроков, список социальных связей которых изменился, и теперь требует синхронизации ChatCommand.REQUEST_FRIEND_LIST
		/// </summary>
		public string[] socialUserUids;
	}
}
