using System;
using System.IO;
using System.Text;

namespace MW2.Gameplay.Modules.Network
{
	/// <summary>
	/// A ring of battle snapshots in tick order (one every few ticks), to rewind to when a late
	/// event arrives and to compare state hashes with the other peers. When full, storing drops
	/// the oldest snapshot.
	/// </summary>
	public class StatesHistory
	{
		private const long INVALID_TICK = -1L;

		private readonly BattleState[] states;
		private readonly long[] ticks;
		private int first;
		private int count;

		public StatesHistory(long entriesCount)
		{
			this.states = new BattleState[entriesCount];
			this.ticks = new long[entriesCount];
		}

		private int Index(int position)
		{
			return (this.first + position) % this.states.Length;
		}

		/// <summary>
		/// Stores a copy of the state for the tick, after dropping snapshots of that tick or later.
		/// Returns the tick of the snapshot dropped to make room, or INVALID_TICK.
		/// </summary>
		public long Store(long tick, BattleState state)
		{
			this.InvalidateEntriesAfterTick(tick - 1L);

			var overwrittenTick = INVALID_TICK;
			if (this.count == this.states.Length)
			{
				overwrittenTick = this.ticks[this.first];
				this.first = this.Index(1);
				--this.count;
			}

			var index = this.Index(this.count);
			if (this.states[index] == null)
			{
				this.states[index] = new BattleState();
			}
			this.states[index].CopyFrom(state);
			this.ticks[index] = tick;
			++this.count;

			return overwrittenTick;
		}

		/// <summary>
		/// The newest snapshot taken at or before the tick.
		/// </summary>
		public bool FindClosestEntry(long tick, out BattleState state, out long foundTick)
		{
			for (var i = this.count - 1; i >= 0; --i)
			{
				var index = this.Index(i);
				if (this.ticks[index] <= tick)
				{
					state = this.states[index];
					foundTick = this.ticks[index];
					return true;
				}
			}

			state = null;
			foundTick = INVALID_TICK;
			return false;
		}

		public void InvalidateEntriesAfterTick(long tick)
		{
			while (this.count > 0 && this.ticks[this.Index(this.count - 1)] > tick)
			{
				--this.count;
			}
		}

		/// <summary>
		/// Hash of the newest snapshot at or before the tick; the same on every peer that
		/// simulated the same battle.
		/// </summary>
		public bool GetStateHash(long tick, out int hash, out long foundTick)
		{
			BattleState state;
			if (this.FindClosestEntry(tick, out state, out foundTick) == false)
			{
				hash = 0;
				return false;
			}

			hash = GetHash(state);
			return true;
		}

		public long GetOldestEntryTick()
		{
			return this.count > 0 ? this.ticks[this.first] : INVALID_TICK;
		}

		public void Clear()
		{
			this.first = 0;
			this.count = 0;
		}

		/// <summary>
		/// Clears and lets the snapshots go.
		/// </summary>
		public void DiscardAll()
		{
			this.Clear();
			Array.Clear(this.states, 0, this.states.Length);
		}

		public void DumpStatesHistory()
		{
			var text = new StringBuilder();
			for (var i = 0; i < this.count; ++i)
			{
				var index = this.Index(i);
				text.AppendFormat("{0}: {1}", this.ticks[index], GetHash(this.states[index]));
				text.AppendLine();
			}

			File.WriteAllText("StatesHistory.txt", text.ToString());
		}

		/// <summary>
		/// FNV-1a over the simulation values: players, points, caves, unit groups, souls and the
		/// state random generator. Object references enter by their battle index only.
		/// </summary>
		private static int GetHash(BattleState state)
		{
			var hash = new Hash();
			hash.Add(state.tick);

			foreach (var item in state.players.list)
			{
				var values = item.values;
				hash.Add(values.dead);
				hash.Add(values.ended);
				hash.Add(values.currentUnitsCount);
				hash.Add(values.moralePoints);
				hash.Add(values.skillEnergy);
			}

			foreach (var item in state.points.list)
			{
				var values = item.baseValues;
				hash.Add(values.value);
				hash.Add(values.level);
				hash.Add((int)values.type);
				hash.Add(values.owner != null ? values.owner.index : -1);
				hash.Add(values.upgrading);
				hash.Add(values.upgradingProgress);
				hash.Add(item.houseValues.producedUnits);
			}

			foreach (var cave in state.points.caves)
			{
				hash.Add(cave.values.value);
				hash.Add(cave.values.owner != null ? cave.values.owner.index : -1);
			}

			hash.Add(state.groups.lastUnitUniqueId);
			hash.Add(state.groups.lastGroupUniqueId);
			for (var group = state.groups.list.first; group != null; group = group.next)
			{
				hash.Add(group.values.uniqueId);
				hash.Add(group.values.count);
				hash.Add(group.values.owner != null ? group.values.owner.index : -1);
			}

			hash.Add(state.souls.list.Count);

			// The generator's state is read through a copy, so the stored one is not advanced.
			var random = new C5.C5Random();
			random.CopyFrom(state.random.values.stateRandom);
			hash.Add(random.NextDouble());

			return (int)hash.value;
		}

		private sealed class Hash
		{
			public uint value = 2166136261u;

			public void Add(long data)
			{
				for (var i = 0; i < 8; ++i)
				{
					this.value = (this.value ^ (uint)(data & 0xff)) * 16777619u;
					data >>= 8;
				}
			}

			public void Add(bool data)
			{
				this.Add(data ? 1L : 0L);
			}

			public void Add(float data)
			{
				this.Add((long)BitConverter.SingleToInt32Bits(data));
			}

			public void Add(double data)
			{
				this.Add(BitConverter.DoubleToInt64Bits(data));
			}
		}
	}
}
