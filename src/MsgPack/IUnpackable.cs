/*
 * Lets a type read its own state from an Unpacker.
 */
namespace MsgPack
{
	public interface IUnpackable
	{
		void UnpackFromMessage(Unpacker unpacker);
	}
}
