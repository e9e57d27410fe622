/*
 * Coarse collection kinds: not a collection, array, map, or unserializable.
 */
namespace MsgPack.Serialization
{
	internal enum CollectionKind
	{
		NotCollection  = 0,
		Array          = 1,
		Map            = 2,
		Unserializable = 3,
	}
}
