using System.IO;
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.UI.Social.Login;
using MW2.UI.Social.Login.Components;
using UnityEngine.UI.Windows;
using Xunit;

namespace Game.Tests
{
	// Logging in against the server stand-in: the e-mail form (a desktop guest login is refused), an account made on the
	// first login and a wrong password refused afterwards.
	public class LoginOnlineTests
	{
		private static bool FormShown()
		{
			var login = WindowSystem.FindOpened<LoginScreen>();
			return login != null && login.GetComponentInChildren<LoginComponent>(false)?.IsVisible() == true;
		}

		private static void Login(Host host, string email, string password)
		{
			host.Execute("type LoginScreen email " + email);
			host.Execute("type LoginScreen password " + password);
			host.Execute("press LoginScreen loginButton");
		}

		[Fact]
		public void EmailLoginMakesTheAccountAndAWrongPasswordIsRefused() => Isolated.Run(() =>
		{
			using var online = Online.Start();
			var output = new StringWriter();
			var host = online.Run("LinuxPlayer", output);
			Assert.True(host.RunUntil(FormShown, 30f), output.ToString());

			Login(host, "player@example.com", "right");
			Assert.True(host.RunUntil(() => host.mainReached, 30f), output.ToString());
			var profile = SocialUtils.GetActive().GetLocalProfile();
			var userId = profile.serverUserId;
			Assert.True(userId > 0);
			Assert.False(SocialUtils.IsOfflineMode());

			// Back to the login screen: the same e-mail with another password is refused, the right one logs in again.
			GameManager.Restart();
			Assert.True(host.RunUntil(FormShown, 30f), output.ToString());
			Login(host, "player@example.com", "wrong");
			Assert.True(host.RunUntil(() => WindowSystem.FindOpened<MW2.UI.Functions.InfoFunction.Info.InfoScreen>() != null, 10f), output.ToString());
			Assert.True(FormShown());
			host.Execute("press InfoScreen ButtonComponent");

			Login(host, "player@example.com", "right");
			Assert.True(host.RunUntil(() => WindowSystem.FindOpened<MW2.UI.Consoles.MainConsole.MainConsoleScreen>() != null, 30f), output.ToString());
			Assert.Equal(userId, SocialUtils.GetActive().GetLocalProfile().serverUserId);
		});

		// Started while the server is down, the game plays offline; OfflineManager checks the server every 10 s and turns the
		// game online when it answers. The offline login has no session, so the first call the player makes is refused as
		// not authorized, and the game logs in again: a guest account on the server.
		[Fact]
		public void OfflineStartGoesOnlineWhenTheServerComesUp() => Isolated.Run(() =>
		{
			using var online = Online.Start(serverUp: false);
			var output = new StringWriter();
			var host = online.Run("Android", output, GameStart.AfterFirstMaps());
			Assert.True(host.ToTheMainMenu(), output.ToString());
			Assert.True(SocialUtils.IsOfflineMode());

			online.StartServer();
			Assert.True(host.RunUntil(() => SocialUtils.IsOfflineMode() == false, 15f), output.ToString());
			Assert.Equal(0, SocialUtils.GetActive().GetLocalProfile().serverUserId);

			FriendsManager.GetFriends(friends => { });
			Assert.True(host.RunUntil(() => WindowSystem.FindOpened<LoginScreen>() != null, 10f), output.ToString());
			Assert.True(host.ToTheMainMenu() && SocialUtils.GetActive().GetLocalProfile().serverUserId > 0, output.ToString());
			Assert.True(host.RunUntil(() => ChatManager.instance.IsConnected(), 5f));
		});
	}
}
