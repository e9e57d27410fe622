using System;

namespace MW2.Managers.Multiplayer
{
	/// <summary>
	/// Key of a network package: the tick it is played at, the player who issued it and its
	/// number among that player's calls in the tick. Headers order by tick first, so the events
	/// history can play or drop whole tick ranges; the same order holds on every peer.
	/// </summary>
	public class RPCHeader : IComparable<RPCHeader>, IEquatable<RPCHeader>
	{
		public long tick;
		public int playerIndex;
		public int rpcIndex;

		public RPCHeader(long tick, int playerIndex, int rpcIndex)
		{
			this.tick = tick;
			this.playerIndex = playerIndex;
			this.rpcIndex = rpcIndex;
		}

		public int CompareTo(RPCHeader other)
		{
			if (other == null) return 1;

			var result = this.tick.CompareTo(other.tick);
			if (result != 0) return result;

			result = this.playerIndex.CompareTo(other.playerIndex);
			if (result != 0) return result;

			return this.rpcIndex.CompareTo(other.rpcIndex);
		}

		public bool Equals(RPCHeader other)
		{
			return this.CompareTo(other) == 0;
		}

		public override bool Equals(object obj)
		{
			return this.Equals(obj as RPCHeader);
		}

		public override int GetHashCode()
		{
			return HashCode.Combine(this.tick, this.playerIndex, this.rpcIndex);
		}

		public override string ToString()
		{
			return string.Format("{0}:{1}:{2}", this.tick, this.playerIndex, this.rpcIndex);
		}
	}
}
