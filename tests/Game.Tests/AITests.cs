using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MW2.Database;
using MW2.Database.Managers;
using MW2.Gameplay;
using MW2.Gameplay.Modules.AI;
using MW2.Gameplay.Modules.Gameplay;
using MW2.Managers;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Bots play the campaign battles started from the campaign screens: map 10001's bot plays Bishop, map 10002's ChaseyLain
	// (its map preferences); both maps open after the tutorial and the first map are won. Blue (index 1) is the bot, Red (index 0) the human; points: 0 Red's house, 1 Blue's house,
	// 2 a neutral house (10001) or smithy (10002), 3 a neutral tower.
	public class AITests
	{
		// The user's way to the battle, with the tutorial and the first map won (GameStart.AfterFirstMaps); the moves are recorded
		// from the battle's creation on.
		static Battle StartCampaignBattle(Host host, StringWriter output, int mapId, out List<string> moves)
		{
			Assert.True(host.RunUntil(() => host.mainReached, 30f));
			host.Execute("press MainConsoleScreen campaignButton");
			host.Execute("press CampaignEpisodeSelectionScreen Item0");
			host.Execute("press CampaignMapScreen Map" + mapId + "/button");
			host.Execute("press CampaignMapInfoScreen actionButton");
			Assert.True(host.RunUntil(() => Battle.current != null, 30f), output.ToString());
			var battle = Battle.current;
			moves = Record(battle);
			// The frame that ends the loading runs on (its first ticks come from the wall clock).
			Assert.True(host.RunUntil(() => battle.GetTick() > 0, 30f), output.ToString());
			// Then on to tick 30, so that what follows happens at the same ticks in every run.
			Step(battle, 30);
			Assert.Equal(mapId, battle.matchingResult.mapId);
			return battle;
		}

		// That many seconds of battle time by the battle's own code, `step` ticks a frame.
		static void Play(Battle battle, float seconds, int step = 15)
		{
			var end = battle.GetTick() + (long)(seconds * 30f);
			while (Battle.current == battle && battle.status == Battle.Status.Started && battle.GetTick() < end) Step(battle, step);
		}

		// A frame that takes the battle to the next multiple of `step` ticks: just before it the battle's start time moves
		// back to make that tick the current one.
		static void Step(Battle battle, int step)
		{
			battle.gameStartTime = battle.network.GetCurrentTime() - (battle.GetTick() / step + 1) * step * MW2.Gameplay.Modules.Network.Module.ONE_TICK_TIME_MS;
			Headless.Frame(Host.FrameTime);
		}

		// Every new group and conversion with its tick: "tick owner from>to units targetOwner" / "tick owner point Type>Type".
		static List<string> Record(Battle battle)
		{
			var moves = new List<string>();
			battle.units.onSendGroup.AddListener(g => moves.Add($"{battle.GetTick()} {g.owner.index} {g.fromPoint.index}>{g.toPoint.index} {g.needCount} {g.toPoint.GetOwner().index}"));
			battle.gameplay.onPointConvertBegin.AddListener((p, from, to) => moves.Add($"{battle.GetTick()} {p.info.GetOwner().index} {((PointInfo)p.info).index} {from}>{to}"));
			return moves;
		}

		// The human selects its point and sends its units with a right click, the mouse as the host plays it, a tick a frame.
		static void HumanSends(Battle battle, float fromX, float fromY, float toX, float toY)
		{
			foreach (var (x, y, button) in new[] { (fromX, fromY, 0), (toX, toY, 1) })
			{
				Headless.MousePosition = new Vector3(x, y, 0f);
				Step(battle, 1);
				Headless.SetMouseButton(button, true);
				Step(battle, 1);
				Headless.SetMouseButton(button, false);
				Step(battle, 1);
			}
			Assert.True(battle.players.players[0].hasAnyActionComplete);
		}

		// Bishop: once the human sends the house's units to the neutral house, the bot takes the neutral tower, converts it and
		// attacks a point of the human's.
		[Fact]
		public void BishopBotTakesANeutralPointAndAttacks() => Isolated.Run(GameStart.AfterFirstMaps(), () =>
		{
			var output = new StringWriter();
			var host = GameStart.Run("LinuxPlayer", output, GameStart.Data);
			var battle = StartCampaignBattle(host, output, 10001, out var moves);
			Assert.IsType<Bishop>(battle.ai.bots.Single());

			HumanSends(battle, 180, 270, 480, 470);
			Play(battle, 50f);
			var bot = moves.Where(x => x.Split(' ')[1] == "1").ToList();
			Assert.True(bot.Any(x => x.EndsWith(" 2") && x.Contains(">3 ")), string.Join("\n", moves));
			Assert.True(bot.Any(x => x.EndsWith(" 3 Tower>House")), string.Join("\n", moves));
			Assert.True(bot.Any(x => x.EndsWith(" 0")), string.Join("\n", moves));
		});

		// The data's Bishop profile awaits the player's action: the bot stays idle while the human does nothing, and plays once
		// the human has sent units.
		[Fact]
		public void BishopBotAwaitsThePlayersAction() => Isolated.Run(GameStart.AfterFirstMaps(), () =>
		{
			var output = new StringWriter();
			var host = GameStart.Run("LinuxPlayer", output, GameStart.Data);
			var battle = StartCampaignBattle(host, output, 10001, out var moves);

			Play(battle, 20f);
			Assert.Empty(moves);
			HumanSends(battle, 180, 270, 480, 470);
			Play(battle, 5f);
			Assert.Contains(moves, x => x.Split(' ')[1] == "1");
		});

		// With disablePointsConvertation (changed in the loaded profile) the same play leaves the bot's tower a tower.
		[Fact]
		public void BishopBotWithConversionsDisabledNeverConverts() => Isolated.Run(GameStart.AfterFirstMaps(), () =>
		{
			var output = new StringWriter();
			var host = GameStart.Run("LinuxPlayer", output, GameStart.Data);
			Assert.True(host.RunUntil(() => host.mainReached, 30f));
			DatabaseManager.GetFilteredFirst<AIBishopComplexityInfo>().disablePointsConvertation = true;
			var battle = StartCampaignBattle(host, output, 10001, out var moves);

			HumanSends(battle, 180, 270, 480, 470);
			Play(battle, 50f);
			Assert.True(moves.Any(x => x.Split(' ')[1] == "1" && x.Contains(">3 ") && x.EndsWith(" 2")), string.Join("\n", moves));
			Assert.DoesNotContain(moves, x => x.Contains("Tower>"));
		});

		// ChaseyLain (map 10001's bot switched in the loaded map to the algorithm and the data's AI6 profile): it ranks the points
		// (kept per bot), takes the neutral tower and attacks the human's emptied house.
		[Fact]
		public void ChaseyLainBotTakesANeutralPointAndAttacks() => Isolated.Run(GameStart.AfterFirstMaps(), () =>
		{
			var output = new StringWriter();
			var host = GameStart.Run("LinuxPlayer", output, GameStart.Data);
			Assert.True(host.RunUntil(() => host.mainReached, 30f));
			var map = BaseManager<MapsManager>.instance.GetMap(10001);
			map.preferences.aiAlgorithm = Algorithm.ChaseyLain;
			var blue = map.players.players[1];
			foreach (var info in new[] { blue.easyComplexityInfo, blue.normalComplexityInfo, blue.hardComplexityInfo, blue.expertComplexityInfo })
			{
				info.aiComplexityInfo = DatabaseManager.GetFilteredFirst<AI6ComplexityInfo>();
			}
			var battle = StartCampaignBattle(host, output, 10001, out var moves);
			var bot = Assert.IsType<ChaseyLain>(battle.ai.bots.Single());

			HumanSends(battle, 180, 270, 480, 470);
			Play(battle, 10f);
			// The last decision's ranks: the human's house is a target, the bot's own house is ranked for relocation only.
			Assert.NotNull(bot.pointInfos[0].attackRank);
			Assert.True(bot.pointInfos[0].attackNeed > 0);
			Assert.NotNull(bot.pointInfos[1].relocationRank);
			Assert.Null(bot.pointInfos[1].attackRank);

			Play(battle, 80f);
			var sends = moves.Where(x => x.Split(' ')[1] == "1").ToList();
			Assert.True(sends.Any(x => x.EndsWith(" 2") && x.Contains(">3 ")), string.Join("\n", moves));
			Assert.True(sends.Any(x => x.EndsWith(" 0") && x.Contains(">0 ")), string.Join("\n", moves));
		});

		// Two runs of the same bot battle (map 10002, whose bot plays ChaseyLain; the human idle) make the same moves at the same
		// ticks.
		[Fact]
		public void ABotBattleRepeatsTheSameMovesForTheSameSeed()
		{
			Environment.SetEnvironmentVariable("GAME_TESTS_AI_MOVES", null);
			for (var run = 0; run < 2; ++run)
			{
				Isolated.Run(GameStart.AfterFirstMaps(), () =>
				{
					var output = new StringWriter();
					var host = GameStart.Run("LinuxPlayer", output, GameStart.Data);
					var battle = StartCampaignBattle(host, output, 10002, out var moves);
					Assert.IsType<ChaseyLain>(battle.ai.bots.Single());
					Play(battle, 20f, 10);
					moves.Add(string.Join(" ", battle.gameplay.points.Select(x => x.GetOwner().index + ":" + x.GetValue())));
					var previous = Environment.GetEnvironmentVariable("GAME_TESTS_AI_MOVES");
					Environment.SetEnvironmentVariable("GAME_TESTS_AI_MOVES", string.Join("\n", moves));
					Assert.True(moves.Count > 3, string.Join("\n", moves));
					if (previous != null) Assert.Equal(previous, string.Join("\n", moves));
				});
			}
			Environment.SetEnvironmentVariable("GAME_TESTS_AI_MOVES", null);
		}
	}
}
