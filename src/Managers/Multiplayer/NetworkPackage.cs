using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace MW2.Managers.Multiplayer
{
	/// <summary>
	/// One RPC call as the events history keeps it: which method of which network object, with
	/// which parameters, at which tick.
	/// </summary>
	public class NetworkPackage
	{
		public RPCHeader header;
		public NetworkGroup networkGroup;
		public ushort networkId;
		public string method;
		public object[] parameters;

		/// <summary>
		/// Runs the call on the object it was issued on. Calls made from inside run at once, as
		/// every peer plays this package.
		/// </summary>
		public void Call()
		{
			var target = NetworkObject.Find(this.networkGroup, this.networkId);
			if (target == null) return;

			var method = NetworkRPC.GetMethod(target.GetType(), this.method, this.parameters.Length);
			if (method == null) return;

			++NetworkRPC.calling;
			try
			{
				method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, NetworkRPC.ExtractParametrs(this.parameters), null);
			}
			finally
			{
				--NetworkRPC.calling;
			}
		}

		public override string ToString()
		{
			var parameters = this.parameters.Select(x => x is List<int> list ? "[" + string.Join(",", list) + "]" : Convert.ToString(x, CultureInfo.InvariantCulture));
			return string.Format("{0} {1}:{2}.{3}({4})", this.header, this.networkGroup, this.networkId, this.method, string.Join(", ", parameters));
		}
	}
}
