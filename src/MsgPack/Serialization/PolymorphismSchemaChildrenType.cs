/*
 * Kind of child schema a polymorphism schema holds, numbered 0 through 3.
 */
namespace MsgPack.Serialization
{
	internal enum PolymorphismSchemaChildrenType
	{
		None                = 0,
		CollectionItems     = 1,
		DictionaryKeyValues = 2,
		TupleItems          = 3,
	}
}
