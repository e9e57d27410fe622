/*
 * Factory that creates a collection instance for a given initial capacity.
 */
namespace MsgPack.Serialization.CollectionSerializers
{
	public interface ICollectionInstanceFactory
	{
		object CreateInstance(int initialCapacity);
	}
}
