using System;
using System.IO;
using System.Linq;
using MW2.Database;
using MW2.Gameplay;
using MW2.Gameplay.Modules.Gameplay;
using MW2.Gameplay.Modules.Mods;
using MW2.UI.Consoles.Campaign.CampaignMap;
using MW2.UI.Menu.PopupMenu;
using MW2.UI.Mobile.Campaign.Defeat;
using MW2.UI.Mobile.Campaign.Victory;
using UnityEngine.UI.Windows;
using Xunit;

namespace Game.Tests
{
	// A campaign battle from the host's typed lines: its clock, units sent with the chosen share, capture, production, towers,
	// the building menu, the hero's skill, the win rules, pause, surrender and quit (the bots idle: AITests has their play). Map 10001: Red house (0), Blue house (1),
	// neutral house (2), neutral tower (3); maps 10002 and 10004 have a neutral smithy (2, domination) and a neutral tower (3, the hill).
	public class BattleTests
	{
		private static Host Start(string map, StringWriter output = null)
		{
			var host = GameStart.Run("LinuxPlayer", output, GameStart.Data);
			Assert.True(host.RunUntil(() => host.mainReached, 30f));
			IdleBots();
			host.StartCampaignMap(map);
			return host;
		}

		// The bots' profiles (loaded assets) changed so that they do nothing in these battles: the human's jobs alone.
		private static void IdleBots()
		{
			MW2.Database.Managers.DatabaseManager.GetFilteredFirst<AIBishopComplexityInfo>().firstActionDelay = 1e6f;
			var shared = MW2.Database.Managers.DatabaseManager.GetFilteredFirst<AI6ComplexityInfo>().shared;
			shared.minDelay = shared.maxDelay = 1e6f;
		}

		private static RaceInfo.PlayerColor Owner(int point) => GameStart.Point(point).GetOwner().info.color;

		// Ticks follow battle time, 30 a second. A group arriving at a point that holds more units only thins it; a group with more
		// units takes it, and only the attackers its garrison was worth are counted as lost. A house produces up to its limit and
		// no further.
		[Fact]
		public void UnitsSentWithTheShareCaptureAPointOnlyWithMoreUnitsThanItHoldsAndHousesProduceToTheirLimit()
		{
			GameStart.AfterFirstMaps();
			Isolated.Run(() =>
			{
				var host = Start("Map10001");
				var battle = Battle.current;
				var tick = battle.GetTick();
				host.Execute("wait 1");
				Assert.InRange(battle.GetTick() - tick, 25, 40);

				host.Type("scroll -1", "scroll -1", "scroll -1");
				Assert.Equal(0.25f, battle.GetRoot().hudScreen.GetPecent(battle.players.localPlayers[0]));
				host.Skip(8f);
				var red = GameStart.Point(0).GetValue();
				host.Type("click " + GameStart.At(0), "click " + GameStart.At(2) + " right", "wait 0.1");
				var sent = red - GameStart.Point(0).GetValue();
				Assert.InRange(sent, (int)(red * 0.25f) - 1, (int)(red * 0.25f) + 1);
				var neutral = GameStart.Point(2).GetValue();
				Assert.True(neutral > sent);
				host.Skip(8f);
				Assert.Equal(RaceInfo.PlayerColor.Neutral, Owner(2));
				var stats = battle.players.localPlayers[0].stats;
				var killedPerLost = stats.Get(PlayerStatistic.Key.UnitsKilledByPlayerAttack) / stats.Get(PlayerStatistic.Key.UnitsDeadByAttack);

				host.Type("scroll 3", "click " + GameStart.At(0), "click " + GameStart.At(2) + " right");
				host.Skip(8f);
				Assert.Equal(RaceInfo.PlayerColor.Red, Owner(2));
				Assert.Equal(killedPerLost, stats.Get(PlayerStatistic.Key.UnitsKilledByPlayerAttack) / stats.Get(PlayerStatistic.Key.UnitsDeadByAttack), 3);

				host.Skip(40f);
				Assert.Equal(GameStart.Point(0).GetMaxValue(), (int)GameStart.Point(0).GetValue());
				Assert.Equal(20, (int)GameStart.Point(2).GetValue());
				// The HUD's bar: each player's width is its share of all units, also where that player's count stopped changing first.
				host.Execute("wait 1.5");
				var all = battle.players.players.Sum(x => x.GetUnitsCount());
				foreach (var bar in Host.FindWindow("HUDScreen").GetComponentsInChildren<MW2.UI.Gameplay.HUD.PlayersBarItemComponent>())
					Assert.Equal(bar.GetPlayer().GetUnitsCount() / all, bar.layout.flexibleWidth, 2);
			});
		}

		// The battle's first click selects the point under it (no building menu is open to take it), and the right click on a
		// target sends from that point only; a 40x40 drag around a house selects that house alone, not the one 200 px away.
		// The tutorial map: Red houses 0 and 1 (200 px apart), Blue's house 2.
		[Fact]
		public void AClickOrASmallDragSelectsOnlyThePointUnderItAndSendsFromIt() => Isolated.Run(() =>
		{
			var host = GameStart.Run("LinuxPlayer");
			Assert.True(host.RunUntil(() => host.mainReached, 30f));
			IdleBots();
			host.StartCampaignMap("Map66661");
			var first = GameStart.Point(0).GetValue();
			var second = GameStart.Point(1).GetValue();
			host.Type("click " + GameStart.At(1), "click " + GameStart.At(2) + " right");
			host.Skip(1f);
			Assert.True(GameStart.Point(1).GetValue() < second - 5);
			Assert.True(GameStart.Point(0).GetValue() >= first);

			first = GameStart.Point(0).GetValue();
			second = GameStart.Point(1).GetValue();
			var house = GameStart.Point(0).viewController.transform.position;
			host.Type($"move {house.x - 20} {house.y - 20}", "down Mouse0", $"move {house.x} {house.y}", $"move {house.x + 20} {house.y + 20}", "up Mouse0",
				"click " + GameStart.At(2) + " right");
			host.Skip(1f);
			Assert.True(GameStart.Point(0).GetValue() < first - 5);
			Assert.True(GameStart.Point(1).GetValue() >= second);
		});

		// A neutral tower fires at units passing in its range, and they die on the way.
		[Fact]
		public void ATowerFiresAtPassingUnits()
		{
			GameStart.AfterFirstMaps();
			Isolated.Run(() =>
			{
				var output = new StringWriter();
				var host = Start("Map10001", output);
				host.Type("click " + GameStart.At(0), "click " + GameStart.At(1) + " right", "wait 1.5");
				var mark = output.ToString().Length;
				host.Execute("list");
				Assert.Contains("/Bullet(Clone) at", output.ToString().Substring(mark));
				host.Execute("wait 2");
				Assert.True(Battle.current.players.localPlayers[0].stats.values[(int)PlayerStatistic.Key.UnitsDeadByTower] > 0);
			});
		}

		// The building menu of an own point: an upgrade costs units and takes its build time, a conversion changes the building,
		// and an item costing more units than the point holds is refused; the next press hides it with its entries.
		[Fact]
		public void TheBuildingMenuUpgradesAndConvertsAPointAndRefusesWhatItsUnitsCannotPay()
		{
			GameStart.AfterFirstMaps();
			Isolated.Run(() =>
			{
				var output = new StringWriter();
				var host = Start("Map10001", output);
				host.Type("click " + GameStart.At(0), "click " + GameStart.At(0) + " right");
				var mark = output.ToString().Length;
				host.Execute("list");
				Assert.Contains("BuildingMenu(Clone)/upgrade \"20\"\n", output.ToString().Substring(mark));
				Assert.Contains("BuildingMenu(Clone)/smithy \"10\"\n", output.ToString().Substring(mark));

				// Half sent away: fewer units than the upgrade costs; it is refused. (Two clicks of a button within 0.3 s are a
				// double click, which upgrades a point: the clicks here are apart.)
				host.Type("wait 0.5", "click " + GameStart.At(0), "click " + GameStart.At(2) + " right", "wait 1");
				Assert.True(GameStart.Point(0).GetValue() < 20);
				// The press hid the menu, and its entries with it.
				mark = output.ToString().Length;
				host.Execute("list");
				Assert.DoesNotContain("BuildingMenu(Clone)/", output.ToString().Substring(mark));
				host.Type("click " + GameStart.At(0), "click " + GameStart.At(0) + " right");
				mark = output.ToString().Length;
				host.Execute("list");
				Assert.Contains("BuildingMenu(Clone)/upgrade \"20\" (disabled)", output.ToString().Substring(mark));
				host.Execute("press HUDScreen upgrade");
				Assert.False(GameStart.Point(0).baseModule.IsUpgrading());

				// Produced back to 20: the upgrade costs its units and takes its build time.
				for (int i = 0; i < 12 && GameStart.Point(0).GetValue() < 20f; i++) host.Skip(5f);
				host.Execute("press HUDScreen upgrade");
				Assert.True(GameStart.Point(0).baseModule.IsUpgrading());
				Assert.InRange(GameStart.Point(0).GetValue(), 0f, 1f);
				host.Skip(2f);
				Assert.Equal(1, GameStart.Point(0).baseModule.level);
				host.Skip(1.5f);
				Assert.Equal(2, GameStart.Point(0).baseModule.level);

				// A conversion changes the building.
				host.Skip(15f);
				host.Type("wait 0.5", "click " + GameStart.At(0), "wait 0.5", "click " + GameStart.At(0) + " right", "press HUDScreen smithy");
				host.Skip(3.5f);
				Assert.Equal(PointInfo.Type.Smithy, GameStart.Point(0).baseModule.type);
			});
		}

		// The hero's energy comes from time; the skill used from the HUD raises the morale (the units' attack, shield and speed)
		// until it falls back.
		[Fact]
		public void TheHeroSkillUsedFromTheHudRaisesTheMoraleUntilItFallsBack()
		{
			GameStart.AfterFirstMaps();
			Isolated.Run(() =>
			{
				var output = new StringWriter();
				var host = Start("Map10001", output);
				var me = Battle.current.players.localPlayers[0];
				Assert.True(me.skillEnergy < 10f);
				host.Skip(10f);
				host.Execute("wait 0.2");
				Assert.True(me.skillEnergy >= 10f);
				host.Execute("press HUDScreen Tag10/HeroSkills/Item0");
				host.Execute("wait 0.2");
				Assert.Equal(1.2f, me.damagePercent, 2);
				var mark = output.ToString().Length;
				host.Execute("list");
				Assert.Contains("Tag6/Hero/tipStat/attack \"120\"", output.ToString().Substring(mark));
				Assert.True(me.HasAnyModificator<MW2.Database.EnergySkills.Modificators.PlayersIncreaseMorale.Modificator>());
				host.Skip(6f);
				Assert.False(me.HasAnyModificator<MW2.Database.EnergySkills.Modificators.PlayersIncreaseMorale.Modificator>());
				host.Skip(25f);
				Assert.Equal(1f, me.damagePercent, 2);
			});
		}

		// Each win rule by play on the map whose data gives it (conquest, on every map, is won in CampaignTests): on 10002
		// holding the domination point (the smithy) defeats who holds none; on 10004 holding the hill (the tower) until its
		// score is spent wins; on 10001 the time limit defeats everyone.
		[Fact]
		public void EachWinRuleIsReachedOnItsMap()
		{
			GameStart.AfterFirstMaps();
			Isolated.Run(() =>
			{
				var host = Start("Map10002");
				Assert.Equal(ModType.Conquest | ModType.Domination, Battle.current.parameters.common.winMode | ModType.Conquest);
				host.Type("scroll 3", "click " + GameStart.At(0), "click " + GameStart.At(2) + " right");
				host.Skip(8f);
				Assert.Equal(RaceInfo.PlayerColor.Red, Owner(2));
				Assert.Null(WindowSystem.FindOpened<VictoryScreen>());
				host.Skip(3f);
				host.Type("await VictoryScreen 5", "press VictoryScreen continueButton", "await CampaignMapScreen 10");

				host.StartCampaignMap("Map10004");
				Assert.Equal(ModType.Conquest | ModType.KingOfTheHill, Battle.current.parameters.common.winMode | ModType.Conquest);
				host.Type("click " + GameStart.At(0), "click " + GameStart.At(3) + " right");
				host.Skip(8f);
				Assert.Equal(RaceInfo.PlayerColor.Red, Owner(3));
				Assert.Null(WindowSystem.FindOpened<VictoryScreen>());
				host.Skip(30f);
				host.Type("await VictoryScreen 5", "press VictoryScreen continueButton", "await CampaignMapScreen 10");

				host.StartCampaignMap("Map10001");
				Assert.Equal(ModType.Conquest | ModType.TimeMod, Battle.current.parameters.common.winMode | ModType.Conquest);
				host.Skip(170f);
				Assert.Null(WindowSystem.FindOpened<DefeatScreen>());
				host.Skip(11f);
				host.Execute("await DefeatScreen 5");
				Assert.NotNull(WindowSystem.FindOpened<DefeatScreen>());
			});
		}

		// The pause menu opens when the program leaves the screen and holds the battle; continue goes on; the surrender key
		// loses the battle (the defeat screen, then the campaign map); quit leaves the battle for the campaign map.
		[Fact]
		public void PauseContinuesSurrenderLosesAndQuitLeavesForTheCampaignMap()
		{
			GameStart.AfterFirstMaps();
			Isolated.Run(() =>
			{
				var host = Start("Map10001");
				host.Execute("background");
				Assert.NotNull(WindowSystem.FindOpened<PopupMenuScreen>());
				var tick = Battle.current.GetTick();
				host.Type("foreground", "wait 1");
				Assert.Equal(tick, Battle.current.GetTick());
				host.Execute("press PopupMenuScreen continueButton");
				host.Execute("wait 1");
				Assert.True(Battle.current.GetTick() > tick);

				host.Execute("key F10");
				host.Execute("await DefeatScreen 10");
				Assert.Equal(Battle.Results.LocalStatus.Defeat, Battle.current.results.localStatus);
				host.Type("press DefeatScreen continueButton", "await CampaignMapScreen 10");
				Assert.NotNull(WindowSystem.FindOpened<CampaignMapScreen>());

				host.StartCampaignMap("Map10001");
				host.Type("background", "foreground", "press PopupMenuScreen quitButton", "await CampaignMapScreen 10");
				Assert.NotNull(WindowSystem.FindOpened<CampaignMapScreen>());
				Assert.Null(WindowSystem.FindOpened<MW2.UI.Gameplay.Gameplay.GameplayScreen>());
			});
		}
	}
}
