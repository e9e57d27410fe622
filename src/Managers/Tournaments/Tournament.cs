/*
 * Client model of a tournament: conditions, member counts, start time, registration flag and a
 * bracket tree. FromTO builds it from a server transfer object, and Default builds a fixed test
 * setup. UpdateTimer sets the countdown from the start time, and Update runs it down each frame.
 * Register and Unregister change local state at once and adopt the server's values when a reply
 * arrives without error.
 */
using MW2.ServerApi;
using System;
using System.Collections.Generic;
using MW2.Gameplay.Modules;
using MW2.Managers.SocialPlatforms;

namespace MW2.Managers.Tournaments {
	[Serializable]
	public class Tournament {

		private static int TEST_CD_SEC = 100;

		public List<Condition> conditions = new List<Condition>();

		public int members;
		public int currentMembers;
		public long startTs;
		public bool takePart;

		private double countdown;
		private Grid grid;

		public Tournament() {}

		public Tournament Default() {
			conditions.Clear();
			conditions.Add(new Condition { gameTime = 300, breakTime = 60 });
			conditions.Add(new Condition { breakEvery = 3, breakTime = 3*60 });
			conditions.Add(new Condition { wins = 1 });
			conditions.Add(new Condition { mods = MW2.Gameplay.Modules.Mods.ModType.Conquest });

			members = 0;
			currentMembers = 0;
			takePart = false;
			startTs = BaseManager<NetworkManager>.instance.timeSyncClient.GetServerTime() + 1000L * TEST_CD_SEC;

			grid = new Grid();
			members = 14;
			grid.maxSlots = 16;
			// For 14 members, log2 gives about 3.81, which rounds up to 4; minus one gives 3
			// levels below the root, so the bracket has 8 leaves of up to two players each.
			grid.root = FillTestGrid(UnityEngine.Mathf.CeilToInt(UnityEngine.Mathf.Log(members, 2))-1, members);

			return this;
		}

		private Grid.Item FillTestGrid(int levels, int members) {
			var i = new Grid.Item();
			if (levels > 0) {
				// An odd count sends its extra member to prev1: 7 splits into 4 and 3, then 4 into
				// 2 and 2, and 3 into 2 and 1. A leaf gets one player for a count of one and two
				// for more.
				i.prev1 = FillTestGrid(levels-1, (members >> 1) + (members & 1));//auto toss remainder members
				i.prev2 = FillTestGrid(levels-1, members >> 1);
			}
			if (levels == 0) {
				if (members > 0) {
					i.playerInfo1 = new Profile();
					i.playerInfo1.SetServerUserId(UnityEngine.Random.Range(10000, 20000));
					i.playerInfo1.SetUserName("TestLord" + i.playerInfo1.id);
				}
				if (members > 1) {
					i.playerInfo2 = new Profile();
					i.playerInfo2.SetServerUserId(UnityEngine.Random.Range(10000, 20000));
					i.playerInfo2.SetUserName("TestLord" + i.playerInfo2.id);
				}
			}
			// matchId is the node's level, so every leaf has 0.
			i.matchId = levels;
			i.status = Grid.Status.None;
			return i;
		}

		public void UpdateTimer() {
			// Milliseconds until start, converted to seconds; a start already passed gives a
			// negative value until Update wraps it.
			countdown = (startTs - BaseManager<NetworkManager>.instance.timeSyncClient.GetLocalTime()) / 1000d;
		}

		public void Update(float deltaTime) {
			countdown -= deltaTime;
			if (countdown < 0) {
				// Below zero the countdown restarts at 100 seconds instead of staying negative.
				countdown = TEST_CD_SEC;
			}
		}

		public double GetCountdown() {
			return countdown;
		}

		public void Register() {
			// Local values change before the request; a successful reply overwrites both with the
			// server's values, while an error leaves the local guess in place.
			takePart = true;
			++members;
			NetworkManager.TournamentRegister(response => {
				if (response.WithError()) {
					return;
				}
				var to = response.GetData();
				takePart = to.takePart;
				members = to.members;
			});
		}

		public void Unregister() {
			takePart = false;
			--members;
			NetworkManager.TournamentUnregister(response => {
				if (response.WithError()) {
					return;
				}
				var to = response.GetData();
				takePart = to.takePart;
				members = to.members;
			});
		}

		public bool IsRegistered() {
			return takePart;
		}

		public bool IsReadyToMatch() {
			return GetCountdown() < 60;
		}

		public Grid GetGrid() {
			return grid;
		}

		//=============Static part

		public static Tournament FromTO(TournamentTO to) {
			var t = new Tournament();
			t.conditions = JSONT.Deserialize<List<Condition>>(to.conditions);
			t.members = to.members;
			t.currentMembers = to.currentMembers;
			t.startTs = to.startTs;
			t.takePart = to.takePart;
			t.grid = new Grid();
			// Depth counts nodes down the r branch only, root included. A root whose r child has
			// no r child gives 2, so maxSlots is 4; a null root gives 2 slots.
			t.grid.maxSlots = 1 << GridLevels(to.root);
			t.grid.root = FillGrid(to.root);
			return t;
		}

		private static int GridLevels(TournamentTO.Item i) {
			return i == null || i.r == null ? 1 : GridLevels(i.r) + 1;
		}

		/// <summary>
		/// Copies the transfer tree node by node: l becomes prev1 and r becomes prev2. pl and pr
		/// become profiles with only id and name set, and a null node yields null.
		/// </summary>
		private static Grid.Item FillGrid(TournamentTO.Item i) {
			if (i == null) return null;
			var gi = new Grid.Item();
			gi.prev1 = FillGrid(i.l);
			gi.prev2 = FillGrid(i.r);
			if (i.pl != null) {
				var p = new Profile();
				p.SetServerUserId(i.pl.id);
				p.SetUserName(i.pl.name);
				gi.playerInfo1 = p;
			}
			if (i.pr != null) {
				var p = new Profile();
				p.SetServerUserId(i.pr.id);
				p.SetUserName(i.pr.name);
				gi.playerInfo2 = p;
			}
			gi.matchId = i.matchId;
			gi.status = (Grid.Status)i.status;
			return gi;
		}
	}
}
