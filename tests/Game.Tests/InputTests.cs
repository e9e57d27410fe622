using System.IO;
using MW2.Gameplay.Modules.Input;
using MW2.UI.Consoles.MainConsole;
using MW2.UI.Mobile.MainMenu;
using UnityEngine.UI.Windows;
using Xunit;

namespace Game.Tests
{
	// Input: no joystick is connected (the Rewired stand-in has none), so the desktop screens show their on-screen back
	// button, which a pointer click presses; on Mobile a tap on a tab moves the carousel to it.
	public class InputTests
	{
		[Fact]
		public void WithoutAJoystickTheBackButtonIsShownAndClickedAndATapMovesTheMobileTabs()
		{
			Isolated.Run(() =>
			{
				var output = new StringWriter();
				var host = GameStart.Run("LinuxPlayer", output);
				Assert.True(host.RunUntil(() => host.mainReached, 30f));
				Assert.Equal(0, Rewired.ReInput.players.GetPlayer(0).controllers.joystickCount);
				Assert.False(JoystickInputModule.isJoystickConnected[0]);
				host.Execute("press MainConsoleScreen settingsButton");
				host.Execute("list");
				Assert.Contains("button NoConsoleKeys/backButton", output.ToString());
				Assert.DoesNotContain("actionButton", output.ToString());
				host.Execute("press SettingsScreen backButton");
				Assert.Null(WindowSystem.FindOpened<MW2.UI.Consoles.Common.Settings.SettingsScreen>());
				Assert.NotNull(WindowSystem.FindOpened<MainConsoleScreen>());
			});
			Isolated.Run(() =>
			{
				var output = new StringWriter();
				var host = GameStart.Run("Android", output);
				Assert.True(host.RunUntil(() => host.mainReached, 30f));
				var menu = WindowSystem.FindOpened<MainMenuScreen>();
				Assert.Equal(2, menu.carouselComponent.GetCurrentIndex());
				host.Execute("press MainMenuScreen Tab0/DefaultButtonComponent");
				Assert.Equal(0, menu.carouselComponent.GetCurrentIndex());
				Assert.Equal(0, MainMenuScreen.currentTabIndex);
				host.Execute("list");
				Assert.Contains("Tab0/DefaultButtonComponent (disabled)", output.ToString());
			});
		}
	}
}
