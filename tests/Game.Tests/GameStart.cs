using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MW2.Gameplay;
using MW2.Gameplay.Modules.Gameplay;
using UnityEngine;
using UnityEngine.UI.Windows;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("Game.Tests.CampaignFirst", "Game.Tests")]

namespace Game.Tests
{
	// Starts the game as the program does (Host.Start) with its own data folder; run it once in an Isolated body.
	public static class GameStart
	{
		// The data folder a test passes to its isolated bodies (they capture nothing).
		public const string DataVariable = "GAME_TESTS_DATA";

		public static Host Run(string platform, StringWriter output = null, string data = null)
		{
			data = data ?? NewDataFolder();
			return Host.Start(new[] { "--platform", platform, "--data", data, "--cwd", AppContext.BaseDirectory }, output ?? new StringWriter());
		}

		public static string NewDataFolder()
		{
			var folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		public static T Shown<T>() where T : WindowBase
		{
			return WindowSystem.FindOpened<T>();
		}

		// Runs typed lines as the program reads them.
		public static void Type(this Host host, params string[] lines)
		{
			foreach (var line in lines) host.Execute(line);
		}

		// Runs until the main menu (Mobile) or main console is shown. A Mobile player who has not won the first map is sent into it
		// at the start (LoginScreen.LoadMenuAfterVideo): it is left from the pause menu, and the main menu follows.
		public static bool ToTheMainMenu(this Host host, float seconds = 30f)
		{
			Func<bool> main = () => Host.FindWindow("MainMenuScreen") != null || Host.FindWindow("MainConsoleScreen") != null;
			host.RunUntil(() => main() || Host.FindWindow("HUDScreen") != null, seconds);
			if (main() == false && Host.FindWindow("HUDScreen") != null) host.Type("background", "foreground", "press PopupMenuScreen quitButton");
			return host.RunUntil(main, seconds);
		}

		// From the main console (or the campaign map): the campaign, its first episode and a map of its view, started at the first
		// difficulty.
		public static void StartCampaignMap(this Host host, string point)
		{
			if (Host.FindWindow("CampaignMapScreen") == null) host.Type("await MainConsoleScreen", "press MainConsoleScreen campaignButton", "press CampaignEpisodeSelectionScreen Item0");
			host.Type("press CampaignMapScreen " + point + "/button", "press CampaignMapInfoScreen actionButton", "await HUDScreen 20", "wait 0.5");
			Assert.Equal(Battle.Status.Started, Battle.current.status);
		}

		// The screen point of a battle point, as the host lists it ("X Y").
		public static string At(int point)
		{
			var position = Battle.current.gameplay.points[point].viewController.transform.position;
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0} {1:0}", position.x, position.y);
		}

		public static PointInfo Point(int point)
		{
			return Battle.current.gameplay.points[point];
		}

		// The battle's clock runs on: its start moves back, and the next frames compute the ticks of that time (they catch up
		// over a few frames).
		public static void Skip(this Host host, float seconds)
		{
			var battle = Battle.current;
			var target = battle.GetTick() + (long)(seconds * 30f);
			battle.gameStartTime -= (long)(seconds * 1000f);
			host.RunUntil(() => battle.GetTick() >= target || battle.status != Battle.Status.Started, 10f);
		}

		// A player who has won the tutorial and the first campaign map: played by CampaignTests (run first, CampaignFirst), or
		// once by the first test that needs it, then copied for each test (also from an isolated body: the folder is kept in the
		// process's environment).
		private const string FirstMapsVariable = "GAME_TESTS_FIRST_MAPS";

		public static void PlayFirstMaps()
		{
			var folder = NewDataFolder();
			Environment.SetEnvironmentVariable(DataVariable, folder);
			Isolated.Run(CampaignTests.WinTheTutorialAndTheFirstMap);
			Environment.SetEnvironmentVariable(FirstMapsVariable, folder);
		}

		public static string AfterFirstMaps()
		{
			if (Environment.GetEnvironmentVariable(FirstMapsVariable) == null) PlayFirstMaps();
			var played = Environment.GetEnvironmentVariable(FirstMapsVariable);
			var copy = NewDataFolder();
			foreach (var file in Directory.GetFiles(played, "*", SearchOption.AllDirectories))
			{
				var target = Path.Combine(copy, Path.GetRelativePath(played, file));
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				File.Copy(file, target);
			}
			Environment.SetEnvironmentVariable(DataVariable, copy);
			return copy;
		}

		public static string Data => Environment.GetEnvironmentVariable(DataVariable);
	}

	// The campaign's test runs first: the player it leaves after the first maps is the one later tests start from.
	public sealed class CampaignFirst : ITestCollectionOrderer
	{
		public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections)
		{
			return collections.OrderBy(x => x.DisplayName.EndsWith("." + nameof(CampaignTests)) ? 0 : 1);
		}
	}
}
