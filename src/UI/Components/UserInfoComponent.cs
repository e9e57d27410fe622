using MW2.Managers.Multiplayer;
using MW2.Managers.SocialPlatforms;
using MW2.UI.Menu.Components;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Components
{
	/// <summary>
	/// Avatar, name and (for profiles) level of a player. It is filled from a profile or from a
	/// matched player, and gives the matched player back.
	/// </summary>
	public class UserInfoComponent : WindowComponent
	{
		public ProfileAvatarComponent avatar;
		public TextComponent userName;
		public TextComponent level;

		private MultiplayerManager.Matching.Result.PlayerConnectionInfo info;

		public void SetInfo(IProfile profile)
		{
			this.info = null;
			this.avatar.SetInfo(profile);
			this.userName.SetText(profile.userName);
			if (this.level != null) this.level.SetValue(profile.level);
		}

		public void SetInfo(MultiplayerManager.Matching.Result.PlayerConnectionInfo info)
		{
			this.info = info;
			this.SetInfo(info == null ? null : info.user);
		}

		/// <summary>
		/// A null user (an empty slot) leaves the avatar and clears the name.
		/// </summary>
		public void SetInfo(MultiplayerManager.Matching.Result.PlayerConnectionInfo.UserInfo user)
		{
			if (this.level != null) this.level.Hide();
			if (user == null)
			{
				this.userName.SetText(string.Empty);
				return;
			}
			this.avatar.SetInfo(user.avatarIndex, user.avatarBorderIndex);
			this.userName.SetText(user.name);
		}

		public MultiplayerManager.Matching.Result.PlayerConnectionInfo GetInfo()
		{
			return this.info;
		}
	}
}
