/*
 * Unpacks an object whose concrete type is resolved polymorphically.
 */
namespace MsgPack.Serialization.Polymorphic
{
	internal interface IPolymorphicDeserializer
	{
		object PolymorphicUnpackFrom(Unpacker unpacker);
	}
}
