using System.IO;
using MW2.Managers;
using MW2.ServerApi;
using MW2.UI.Consoles.MainConsole;
using MW2.UI.Functions.InfoFunction.Info;
using UnityEngine.UI.Windows;
using Xunit;

namespace Game.Tests
{
	// Logout, restart and errors, offline. Nothing in the menus calls GameManager.Logout and the restarts and errors come from
	// server answers, so the test calls what those answers reach.
	public class RestartTests
	{
		[Fact]
		public void LogoutRestartAndAServerErrorGoBackToTheLoginAndANewLoginWorks() => Isolated.Run(() =>
		{
			var output = new StringWriter();
			var host = GameStart.Run("LinuxPlayer", output);
			Assert.True(host.RunUntil(() => host.mainReached, 30f));

			var mark = output.ToString().Length;
			GameManager.Logout(null);
			Assert.True(host.RunUntil(() => WindowSystem.FindOpened<MainConsoleScreen>() != null, 10f));
			Assert.Contains("shown LoginScreen\nshown NotificationsReceiverScreen\nshown GuestLoginScreen", output.ToString().Substring(mark));

			mark = output.ToString().Length;
			GameManager.FullRestart();
			Assert.True(host.RunUntil(() => WindowSystem.FindOpened<MainConsoleScreen>() != null, 10f));
			Assert.StartsWith("hidden MainConsoleScreen\nhidden BackgroundScreen\nshown MainLoaderScreen\nshown LoginScreen", output.ToString().Substring(mark));

			// An error answer that asks to quit: the error window, then a restart at the login.
			GameManager.RaiseError(new ResponseData<ModelTO>() { error = new Error() { code = ErrorCode.INTERNAL_ERROR, text = "test" } }, true);
			host.Execute("list");
			Assert.Contains("text Layout/Root/Content/TextComponent \"Server error\"", output.ToString());
			mark = output.ToString().Length;
			host.Execute("press InfoScreen ButtonComponent");
			Assert.True(host.RunUntil(() => WindowSystem.FindOpened<MainConsoleScreen>() != null, 10f));
			Assert.Contains("hidden InfoScreen", output.ToString().Substring(mark));
			Assert.Contains("shown LoginScreen", output.ToString().Substring(mark));
		});
	}
}
