using System.IO;
using MW2.Managers;
using MW2.UI.Functions.InfoFunction.Info;
using MW2.UI.Mobile.MainMenu;
using UnityEngine.UI.Windows;
using Xunit;

namespace Game.Tests
{
	// Logout, restart and server errors (Mobile UI against the server stand-in): nothing in the menus calls a logout, so the
	// game logs out when the server no longer knows its session (an error window, then the login screen, where a new login
	// works); deleting the account from the settings starts the game again from MainLoaderScreen.
	public class RestartTests
	{
		[Fact]
		public void AnUnknownSessionLogsOutWithTheErrorWindowAndANewLoginWorks() => Isolated.Run(() =>
		{
			using var online = Online.Start();
			var output = new StringWriter();
			var host = online.Run("Android", output, GameStart.AfterFirstMaps());
			Assert.True(host.ToTheMainMenu(), output.ToString());
			host.Execute("press NewNewsScreen ButtonComponent");

			// The server starts anew: the game's token is unknown to it.
			online.server.Dispose();
			online.StartServer();
			var mark = output.ToString().Length;
			host.Execute("press MainMenuScreen Carousel/Profile/newsButtonLinker/ButtonComponent");
			Assert.True(host.RunUntil(() => WindowSystem.FindOpened<InfoScreen>() != null, 5f), output.ToString().Substring(mark));
			Assert.True(host.RunUntil(() => output.ToString().Substring(mark).Contains("shown LoginScreen"), 5f));
			Assert.True(host.ToTheMainMenu(), output.ToString().Substring(mark));
			Assert.Null(WindowSystem.FindOpened<InfoScreen>());
			Assert.True(SocialUtils.GetActive().GetLocalProfile().serverUserId > 0);
		});

		[Fact]
		public void DeletingTheAccountStartsAgainFromTheLoaderWithANewAccount() => Isolated.Run(() =>
		{
			using var online = Online.Start();
			var output = new StringWriter();
			var host = online.Run("Android", output, GameStart.AfterFirstMaps());
			Assert.True(host.ToTheMainMenu(), output.ToString());
			var first = SocialUtils.GetActive().GetLocalProfile().serverUserId;
			host.Type("press NewNewsScreen ButtonComponent", "press MainMenuScreen Profile/settingsButton/Button(Clone)",
				"press SettingsScreen deleteAccountLinker/ButtonComponent");
			var mark = output.ToString().Length;
			host.Execute("press RequestPopupScreen BUTTON_2/ButtonComponent");
			Assert.True(host.ToTheMainMenu(), output.ToString().Substring(mark));
			Assert.Contains("shown MainLoaderScreen\nshown LoginScreen", output.ToString().Substring(mark));
			Assert.NotEqual(first, SocialUtils.GetActive().GetLocalProfile().serverUserId);
		});
	}
}
