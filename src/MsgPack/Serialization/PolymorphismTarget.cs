/*
 * Where a polymorphism setting applies: member, collection item, dictionary key or tuple item.
 */
namespace MsgPack.Serialization
{
	internal enum PolymorphismTarget
	{
		Member         = 0,
		CollectionItem = 1,
		DictionaryKey  = 2,
		TupleItem      = 3,
	}
}
