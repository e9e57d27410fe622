/*
 * Byte tag for type info: KnownType 0 or RawCompressed 1.
 */
namespace MsgPack.Serialization.Polymorphic
{
	internal enum TypeInfoEncoding : byte
	{
		KnownType     = 0,
		RawCompressed = 1,
	}
}
