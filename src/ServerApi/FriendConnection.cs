/*
 * Two-direction link bits; Both = AtoB | BtoA = 3.
 */
namespace MW2.ServerApi
{
	public enum FriendConnection : byte
	{
		None = 0,
		AtoB = 1 << 0,
		BtoA = 1 << 1,
		Both = AtoB | BtoA
	}
}
