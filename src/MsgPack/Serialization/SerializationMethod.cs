/*
 * Serializes an object as a MessagePack array 0 or map 1.
 */
namespace MsgPack.Serialization
{
	public enum SerializationMethod
	{
		Array = 0,
		Map   = 1,
	}
}
