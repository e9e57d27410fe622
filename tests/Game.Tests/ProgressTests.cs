using System;
using System.Linq;
using MW2.Managers;
using MW2.ServerApi;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Local progress and achievements: a battle's end (here its calls: a hero's win, the achievements pass over the battle's
	// history item, the bin data saved) changes the player's local data; it is in PlayerPrefs and read back at the next start.
	public class ProgressTests
	{
		[Fact]
		public void AnAchievementCompletedAtABattlesEndIsKeptInTheLocalDataAfterARestart()
		{
			Environment.SetEnvironmentVariable("GAME_TESTS_DATA", GameStart.NewDataFolder());
			Isolated.Run(() =>
			{
				var host = GameStart.Run("LinuxPlayer", null, Environment.GetEnvironmentVariable("GAME_TESTS_DATA"));
				Assert.True(host.RunUntil(() => host.mainReached, 30f));
				var profile = SocialUtils.GetActive().GetLocalProfileForEdit();
				// The first start already wrote the local data (there was none).
				Assert.NotEmpty(PlayerPrefs.GetString("LocalProfile.BinData", string.Empty));
				Assert.Empty(profile.binData.achievements.GetItems());

				AchievementManager.ProcessAchievements(new HistoryListTO.HistoryItem());
				Assert.Empty(profile.binData.achievements.GetItems());
				profile.heroes[0].statistic.victoryCount = 1;
				AchievementManager.ProcessAchievements(new HistoryListTO.HistoryItem());
				// FirstWinInMultiplayer is done; WinWithOnePoint needs the battle itself.
				Assert.Equal(new[] { (int)AchievementManager.AchievementType.FirstWinInMultiplayer }, profile.binData.achievements.GetItems().Select(x => x.id));
				profile.SaveBinData();
				Headless.ApplicationQuit();
			});
			Isolated.Run(() =>
			{
				var host = GameStart.Run("Android", null, Environment.GetEnvironmentVariable("GAME_TESTS_DATA"));
				Assert.True(host.RunUntil(() => host.mainReached, 30f));
				var items = SocialUtils.GetActive().GetLocalProfile().binData.achievements.GetItems();
				Assert.Equal(new[] { (int)AchievementManager.AchievementType.FirstWinInMultiplayer }, items.Select(x => x.id));
			});
		}
	}
}
