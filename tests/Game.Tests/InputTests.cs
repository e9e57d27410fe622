using System.IO;
using MW2.Gameplay;
using MW2.Managers;
using MW2.Gameplay.Modules.Input;
using MW2.UI.Consoles.MainConsole;
using MW2.UI.Mobile.MainMenu;
using MW2.UI.Mobile.RequestPopup;
using UnityEngine.UI.Windows;
using Xunit;

namespace Game.Tests
{
	// Input: no joystick is connected (none is plugged in), so the desktop screens show their on-screen back button, which a
	// pointer click presses; on Mobile a tap on a tab moves the carousel to it. A pad plugged in seats a second local player.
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
				var host = GameStart.Run("Android", output, GameStart.AfterFirstMaps());
				Assert.True(host.ToTheMainMenu());
				var menu = WindowSystem.FindOpened<MainMenuScreen>();
				Assert.Equal(2, menu.carouselComponent.GetCurrentIndex());
				host.Execute("press MainMenuScreen Tab0/DefaultButtonComponent");
				Assert.Equal(0, menu.carouselComponent.GetCurrentIndex());
				Assert.Equal(0, MainMenuScreen.currentTabIndex);
				host.Execute("list");
				Assert.Contains("Tab0/DefaultButtonComponent (disabled)", output.ToString());
			});
		}

		// The back key (Escape, Android's back) reaches the current window's back action, once: in the first map it leaves the
		// tutorial's window and the battle as they are; the Mobile main menu asks whether to quit (the key again closes the
		// prompt); the Mobile settings (a back button of their own) go back to the menu without the prompt; the desktop settings
		// go back to the main console.
		[Fact]
		public void TheBackKeyReachesTheCurrentWindowOnce()
		{
			Isolated.Run(() =>
			{
				var host = GameStart.Run("Android");
				Assert.True(host.RunUntil(() => Host.FindWindow("UnitsGoScreen") != null, 30f));
				host.Execute("key Escape");
				Assert.NotNull(Host.FindWindow("UnitsGoScreen"));
				Assert.Null(Host.FindWindow("PopupMenuScreen"));
				Assert.True(host.ToTheMainMenu());
				host.Execute("key Escape");
				Assert.NotNull(WindowSystem.FindOpened<RequestPopupScreen>());
				host.Execute("key Escape");
				Assert.Null(WindowSystem.FindOpened<RequestPopupScreen>());
				host.Type("press MainMenuScreen Profile/settingsButton/Button(Clone)", "key Escape", "wait 0.2");
				Assert.Null(WindowSystem.FindOpened<MW2.UI.Mobile.Common.Settings.SettingsScreen>());
				Assert.Null(WindowSystem.FindOpened<RequestPopupScreen>());
				Assert.NotNull(WindowSystem.FindOpened<MainMenuScreen>());
			});
			Isolated.Run(() =>
			{
				var host = GameStart.Run("LinuxPlayer");
				Assert.True(host.RunUntil(() => host.mainReached, 30f));
				host.Type("press MainConsoleScreen settingsButton", "key Escape");
				Assert.Null(WindowSystem.FindOpened<MW2.UI.Consoles.Common.Settings.SettingsScreen>());
				Assert.NotNull(WindowSystem.FindOpened<MainConsoleScreen>());
			});
		}

		// Split screen offline: a pad plugged in for Rewired player 2, the local player entry and the pad's A button seat a second
		// local player (the emulator seats it under an id of its own, readied as a local player); the host readies once its mouse
		// is the last input, and the battle is played with both as local players.
		[Fact]
		public void APadSeatsASecondLocalPlayerOffline() => Isolated.Run(() =>
		{
			var output = new StringWriter();
			var host = GameStart.Run("LinuxPlayer", output);
			Assert.True(host.RunUntil(() => host.mainReached, 30f));
			host.Type("press MainConsoleScreen localButton2Players", "press LocalMultiplayerMainScreen RepeatButtonComponent", "pad 2 connect",
				"press LocalMultiplayerMainScreen slots/Item1", "await SlotInviteScreen 5", "press SlotInviteScreen Item1/inviteLocalPlayer",
				"await AddLocalPlayerScreen 5", "pad 2 press BottomRow1");
			var room = CustomGameManager.GetRoom();
			Assert.True(host.RunUntil(() => room.GetSlot(1).userInfo != null && room.GetSlot(1).isReady == true, 5f), output.ToString());
			host.Type("key Escape", "click 5 5", "press LocalMultiplayerMainScreen goBattle/ButtonComponent",
				"await LocalMultiplayerHeroSelectionScreen 5", "press LocalMultiplayerHeroSelectionScreen actionButton");
			Assert.True(host.RunUntil(() => Battle.current != null && Battle.current.status == Battle.Status.Started, 20f), output.ToString());
			Assert.Equal(2, Battle.current.players.localPlayers.Length);
		});
	}
}
