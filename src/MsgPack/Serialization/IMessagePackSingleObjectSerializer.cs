/*
 * Adds byte-array methods for packing and unpacking a single object.
 */
namespace MsgPack.Serialization
{
	public interface IMessagePackSingleObjectSerializer : IMessagePackSerializer
	{
		byte[] PackSingleObject(object objectTree);
		object UnpackSingleObject(byte[] buffer);
	}
}
