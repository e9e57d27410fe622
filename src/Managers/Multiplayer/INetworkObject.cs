/*
 * Network identity for an object: a settable byte group and ushort id.
 */
namespace MW2.Managers.Multiplayer
{	
	public enum NetworkGroup : byte
	{
		Default   = 0,
		Players   = 1,
		Points    = 2,
	}

	public interface INetworkObject
	{
		NetworkGroup networkGroup { get; set; }
		ushort       networkId    { get; set; }
	}
 }
