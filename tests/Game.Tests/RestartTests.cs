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
		// A fresh player is sent into the first map at each login: the second login in the run finds the screen of the first
		// (the display lists the same modes), so its house is at the same screen point, and a touch there sends from it.
		[Fact]
		public void AnUnknownSessionLogsOutWithTheErrorWindowAndANewLoginWorks() => Isolated.Run(() =>
		{
			using var online = Online.Start();
			var output = new StringWriter();
			var host = online.Run("Android", output);
			Assert.True(host.RunUntil(() => Host.FindWindow("UnitsGoScreen") != null, 30f), output.ToString());
			var house = GameStart.At(0);
			Assert.True(host.ToTheMainMenu(), output.ToString());
			host.Execute("press NewNewsScreen ButtonComponent");

			// The server starts anew: the game's token is unknown to it.
			online.server.Dispose();
			online.StartServer();
			var mark = output.ToString().Length;
			host.Execute("press MainMenuScreen Carousel/Profile/newsButtonLinker/ButtonComponent");
			Assert.True(host.RunUntil(() => WindowSystem.FindOpened<InfoScreen>() != null, 5f), output.ToString().Substring(mark));
			Assert.True(host.RunUntil(() => output.ToString().Substring(mark).Contains("shown LoginScreen"), 5f));
			Assert.True(host.RunUntil(() => Host.FindWindow("UnitsGoScreen") != null, 30f), output.ToString().Substring(mark));
			Assert.Null(WindowSystem.FindOpened<InfoScreen>());
			Assert.True(SocialUtils.GetActive().GetLocalProfile().serverUserId > 0);

			Assert.Equal(house, GameStart.At(0));
			var value = GameStart.Point(0).GetValue();
			host.Type("wait 1", "touch down " + house, "touch move " + GameStart.At(2), "touch up " + GameStart.At(2), "wait 0.5");
			Assert.True(GameStart.Point(0).GetValue() < value);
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
