/*
 * Starts the game twice, each run in its own isolated session, on the folder named by
 * GAME_TESTS_DATA. Each run drives screens through text commands sent to the host and then checks
 * engine-wide state. The second run's assertions pass only if the first run wrote its changes to
 * that folder, so the two runs must stay in this order and share the data path.
 */
using System;
using System.IO;
using MW2.UI.Consoles.MainConsole;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Audio;
using UnityEngine.UI.Windows.Plugins.Localization;
using Xunit;

namespace Game.Tests
{
	// The settings job: changed on the desktop settings screen, applied and saved; after a restart (a second start on the
	// same data folder, here with the Mobile UI) they are applied again and shown on the Mobile settings screen.
	public class SettingsTests
	{
		[Fact]
		public void SettingsChangedOnTheScreenAreAppliedSavedAndKeptAfterARestart()
		{
			GameStart.AfterFirstMaps();
			Isolated.Run(() =>
			{
				var output = new StringWriter();
				var host = GameStart.Run("LinuxPlayer", output, Environment.GetEnvironmentVariable("GAME_TESTS_DATA"));
				// The test stops here if the main screen is not reached within the 30f limit
				// passed to RunUntil.
				Assert.True(host.RunUntil(() => host.mainReached, 30f));
				host.Execute("press MainConsoleScreen settingsButton");
				host.Execute("slide SettingsScreen musicLink/ProgressComponent 0.3");
				host.Execute("press SettingsScreen languageLink/VariantsComponent/right");
				host.Execute("press SettingsScreen uiSizeLink/VariantsComponent/left");
				host.Execute("press SettingsScreen qualityLink/VariantsComponent/right");
				// Because list writes into the shared output, the next Contains check matches
				// against everything written so far in this session.
				host.Execute("list");
				Assert.Contains("uiSizeLink/VariantsComponent/text \"Мелкий\"", output.ToString());
				// The third argument compares the floats to 3 decimal places.
				Assert.Equal(0.3f, WindowSystem.GetVolume(ClipType.Music), 3);
				Assert.Equal(SystemLanguage.Russian, LocalizationSystem.GetCurrentLanguage());
				Assert.Equal(1, QualitySettings.GetQualityLevel());
				host.Execute("press SettingsScreen backButton");
				// The layout is checked only after the settings screen has been closed with
				// backButton.
				Assert.Equal("Small", WindowSystem.FindOpened<MainConsoleScreen>().GetCurrentLayout().layoutPreferences.name);
				// Quitting ends the first session before the second start.
				Headless.ApplicationQuit();
			});
			Isolated.Run(() =>
			{
				var output = new StringWriter();
				var host = GameStart.Run("Android", output, Environment.GetEnvironmentVariable("GAME_TESTS_DATA"));
				Assert.True(host.ToTheMainMenu());
				Assert.Equal(0.3f, WindowSystem.GetVolume(ClipType.Music), 3);
				Assert.Equal(SystemLanguage.Russian, LocalizationSystem.GetCurrentLanguage());
				Assert.Equal(1, QualitySettings.GetQualityLevel());
				host.Execute("press MainMenuScreen Profile/settingsButton/Button(Clone)");
				host.Execute("slide SettingsScreen sfxLink/ProgressComponent 0.2");
				host.Execute("list");
				// These values were set in the first run, so seeing them here shows they were
				// reloaded from the saved data.
				Assert.Contains("musicLink/ProgressComponent 0.3", output.ToString());
				Assert.Contains("languageLink/VariantsComponent/text \"Russian\"", output.ToString());
				Assert.Equal(0.2f, WindowSystem.GetVolume(ClipType.SFX), 3);
				// The back key closes the Mobile settings screen.
				host.Execute("key Escape");
				Assert.Null(WindowSystem.FindOpened<MW2.UI.Mobile.Common.Settings.SettingsScreen>());
				// After the screen closes, the value is also checked on the user settings object,
				// not only on the sound system.
				Assert.Equal(0.2f, MW2.Managers.UsersManager.instance.settings.sfxVolume, 3);
			});
		}
	}
}
