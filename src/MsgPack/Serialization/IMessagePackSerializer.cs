/*
 * Untyped serializer: packs an object tree, unpacks a new object, or unpacks into an existing
 * collection.
 */
namespace MsgPack.Serialization
{
	public interface IMessagePackSerializer
	{
		void   PackTo(Packer packer, object objectTree);
		object UnpackFrom(Unpacker unpacker);
		void   UnpackTo(Unpacker unpacker, object collection);
	}
}
