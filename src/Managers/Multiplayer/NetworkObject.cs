using System;
using System.Collections.Generic;
using MW2.Gameplay;

namespace MW2.Managers.Multiplayer
{
	/// <summary>
	/// An object of the battle whose methods are called on every peer through RPC. It is found
	/// again by its group and id, which are given in registration order, the same on every peer.
	/// </summary>
	public abstract class NetworkObject : INetworkObject
	{
		private static readonly Dictionary<NetworkGroup, List<NetworkObject>> registered = new Dictionary<NetworkGroup, List<NetworkObject>>();

		/// <summary>
		/// Calls issued per player in the tick rpcTick, to number their headers.
		/// </summary>
		private static readonly Dictionary<int, int> rpcCounts = new Dictionary<int, int>();
		private static long rpcTick = -1L;

		public NetworkGroup networkGroup { get; set; }
		public ushort networkId { get; set; }

		public void RegisterNetworkObject(NetworkGroup group)
		{
			List<NetworkObject> list;
			if (registered.TryGetValue(group, out list) == false)
			{
				list = new List<NetworkObject>();
				registered.Add(group, list);
			}

			if (list.Count == 0)
			{
				rpcTick = -1L;
				rpcCounts.Clear();
			}

			this.networkGroup = group;
			this.networkId = (ushort)list.Count;
			list.Add(this);
		}

		public void UnregisterNetworkObject()
		{
			List<NetworkObject> list;
			if (registered.TryGetValue(this.networkGroup, out list) == false) return;
			if (this.networkId >= list.Count || list[this.networkId] != this) return;

			list[this.networkId] = null;
			// Trailing free slots are dropped, so the next battle numbers its objects from 0.
			while (list.Count > 0 && list[list.Count - 1] == null)
			{
				list.RemoveAt(list.Count - 1);
			}
		}

		public static NetworkObject Find(NetworkGroup group, ushort id)
		{
			List<NetworkObject> list;
			if (registered.TryGetValue(group, out list) == false || id >= list.Count) return null;
			return list[id];
		}

		protected void RPC(Action method)
		{
			if (CallsAtOnce() == true) { method(); return; }
			this.Send(method.Method.Name, new object[0]);
		}

		protected void RPC<T1>(Action<T1> method, T1 arg1)
		{
			if (CallsAtOnce() == true) { method(arg1); return; }
			this.Send(method.Method.Name, new object[] { arg1 });
		}

		protected void RPC<T1, T2>(Action<T1, T2> method, T1 arg1, T2 arg2)
		{
			if (CallsAtOnce() == true) { method(arg1, arg2); return; }
			this.Send(method.Method.Name, new object[] { arg1, arg2 });
		}

		protected void RPC<T1, T2, T3>(Action<T1, T2, T3> method, T1 arg1, T2 arg2, T3 arg3)
		{
			if (CallsAtOnce() == true) { method(arg1, arg2, arg3); return; }
			this.Send(method.Method.Name, new object[] { arg1, arg2, arg3 });
		}

		protected void RPC<T1, T2, T3, T4>(Action<T1, T2, T3, T4> method, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
		{
			if (CallsAtOnce() == true) { method(arg1, arg2, arg3, arg4); return; }
			this.Send(method.Method.Name, new object[] { arg1, arg2, arg3, arg4 });
		}

		protected void RPC<T1, T2, T3, T4, T5>(Action<T1, T2, T3, T4, T5> method, T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5)
		{
			if (CallsAtOnce() == true) { method(arg1, arg2, arg3, arg4, arg5); return; }
			this.Send(method.Method.Name, new object[] { arg1, arg2, arg3, arg4, arg5 });
		}

		/// <summary>
		/// In a local battle, or inside a call already played from the history, the method runs at
		/// once. In a real match or a replay the call becomes a package of the events history
		/// instead (see Send).
		/// </summary>
		private static bool CallsAtOnce()
		{
			var battle = Battle.current;
			return battle == null || NetworkRPC.isCalling == true ||
				(battle.HasMode(Battle.Mode.Replay) == false && battle.matchingParameters.real == false);
		}

		/// <summary>
		/// The package is played at the next simulated tick; a real match also sends it to the
		/// other peers, whose copies are played at the same tick (after a rewind if late).
		/// </summary>
		private void Send(string method, object[] parameters)
		{
			var battle = Battle.current;
			var tick = battle.advanceTick == true ? battle.GetTick() + 1L : battle.GetTick();
			var playerIndex = this.GetPlayerIndex(battle);

			if (tick != rpcTick)
			{
				rpcTick = tick;
				rpcCounts.Clear();
			}
			int count;
			rpcCounts.TryGetValue(playerIndex, out count);
			rpcCounts[playerIndex] = count + 1;

			var package = new NetworkPackage
			{
				header = new RPCHeader(tick, playerIndex, count),
				networkGroup = this.networkGroup,
				networkId = this.networkId,
				method = method,
				parameters = parameters,
			};

			battle.network.AddNetworkPackage(package, true);

			// A re-simulation after a rewind repeats calls that were sent already.
			if (battle.matchingParameters.real == true && battle.isRestoring == false)
			{
				MultiplayerManager.SendRPC(package);
			}
		}

		private int GetPlayerIndex(Battle battle)
		{
			var player = this as Player;
			if (player != null) return player.index;

			var local = battle.players.firstLocalPlayer;
			return local != null ? local.index : 0;
		}
	}
}
