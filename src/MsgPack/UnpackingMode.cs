/*
 * Unpacker mode: per entry 0 or skipping a subtree 1.
 */
namespace MsgPack
{
	internal enum UnpackingMode
	{
		PerEntry    = 0,
		SkipSubtree = 1,
	}
}
