/*
 * Fine-grained collection kinds from NotCollection 0 to Unserializable 10, separating generic from
 * non-generic lists, dictionaries, collections and enumerables.
 */
namespace MsgPack.Serialization
{
	internal enum CollectionDetailedKind
	{
		NotCollection        = 0,
		Array                = 1,
		GenericList          = 2,
		NonGenericList       = 3,
		GenericDictionary    = 4,
		NonGenericDictionary = 5,
		GenericCollection    = 6,
		NonGenericCollection = 7,
		GenericEnumerable    = 8,
		NonGenericEnumerable = 9,
		Unserializable       = 10,
	}
}
