using System;
using System.Collections.Generic;
using UnityEngine;

namespace MW2.ServerApi
{
    /// <summary>
    /// Friend list reply: each entry adds whether the player can be invited and list and link
    /// types.
    /// </summary>
    public class FriendListTO : ModelTO
	{
		[Serializable]
		public class FriendItem : UserInfoSocialBaseTO
		{
			// Можно пригласить
			public bool canBeInvited;

			// Тип списка на клиенте
			public byte listType;

			// Тип связи двух пользователей
			public byte connectionType;
		}

		// Cписок игроков
		public List<FriendItem> list;
	}
}
