using System;
using System.Collections.Generic;
using MW2.Managers.SocialPlatforms;
using MW2.Managers;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
	/// <summary>
	/// Leaderboard reply: the top list plus the slice of players around the current player's own
	/// position.
	/// </summary>
	public class BoardTO : ModelTO
	{
        /// <summary>
        /// Игрок с ТОПа
        /// </summary>
        public UserInfoBaseTO winner;
        /// <summary>
        /// В атаке
        /// </summary>
        public UserInfoBaseTO attacker;
        /// <summary>
        /// В защите
        /// </summary>
        public UserInfoBaseTO defender;
        /// <summary>
        /// Таблица лидеров
        /// </summary>
        public List<UserScore> list;
		/// <summary>
		/// Игроки на текущей позиции
		/// </summary>
		public List<UserScore> myList;

        /// <summary>
        /// иформация об игроке в таблице лидеров
        /// </summary>
		[Serializable] public class UserScore : UserInfoSocialBaseTO
		{
			/// <summary>
			/// позиция
			/// </summary>
			public int position;
			/// <summary>
			/// счёт
			/// </summary>
			public int score;
			/// <summary>
			/// количество боёв
			/// </summary>
			public int games;
			/// <summary>
			/// количество побед
			/// </summary>
			public int wins;
			/// <summary>
			/// количество поражений
			/// </summary>
			public int defeats;
		}
	}

	/// <summary>
	/// Extension helpers for leaderboard entries.
	/// </summary>
	public static class BoardUtils
	{
		/// <summary>
		/// Получить имя. Имя своего профиля заменяет локальным
		/// </summary>
		/// <param name="userInfo"></param>
		/// <returns></returns>
		public static string GetName(this BoardTO.UserScore userInfo)
		{
			// The local profile's name is preferred for the player's own row, so a rename shows at
			// once even if the server list is stale.
			ILocalProfile profile = SocialUtils.GetActive().GetLocalProfile();
			if (userInfo.userId == profile.serverUserId)
				return profile.userName;
			return userInfo.name;
		}
	}
}
