/*
 * Lets a type write itself to a Packer, given PackingOptions.
 */
namespace MsgPack
{
	public interface IPackable
	{
		void PackToMessage(Packer packer, PackingOptions options);
	}
}
