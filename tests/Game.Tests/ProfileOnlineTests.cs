using System.IO;
using MW2.Managers;
using MW2.UI.Mobile.MainMenu;
using MW2.UI.Social.Username;
using UnityEngine.UI.Windows;
using Xunit;

namespace Game.Tests
{
	// The player's profile on the server stand-in (Mobile UI, guest login): the name.
	public class ProfileOnlineTests
	{
		// The default name is changed from the profile tab; it is the server's name, read back at the next login.
		[Fact]
		public void NameSavedFromTheProfileTabIsReadBackAtTheNextLogin() => Isolated.Run(() =>
		{
			using var online = Online.Start();
			var output = new StringWriter();
			var host = online.Run("Android", output);
			Assert.True(host.RunUntil(() => host.mainReached, 30f), output.ToString());
			var profile = SocialUtils.GetActive().GetLocalProfile();
			Assert.True(profile.nameIsDefault);

			host.Execute("press MainMenuScreen usernameEditButton");
			Assert.NotNull(WindowSystem.FindOpened<UsernameScreen>());
			host.Execute("type UsernameScreen username Alice");
			host.Execute("press UsernameScreen SAVE_BUTTON/ButtonComponent");
			Assert.True(host.RunUntil(() => WindowSystem.FindOpened<UsernameScreen>() == null, 5f), output.ToString());
			Assert.Equal("Alice", profile.userName);

			GameManager.Restart();
			Assert.True(host.RunUntil(() => WindowSystem.FindOpened<MainMenuScreen>() == null, 5f));
			Assert.True(host.RunUntil(() => WindowSystem.FindOpened<MainMenuScreen>() != null, 30f), output.ToString());
			profile = SocialUtils.GetActive().GetLocalProfile();
			Assert.Equal("Alice", profile.userName);
			Assert.False(profile.nameIsDefault);
		});
	}
}
