/*
 * Polymorphism mode: none, known types, or runtime type.
 */
namespace MsgPack.Serialization
{
	internal enum PolymorphismType
	{
		None        = 0,
		KnownTypes  = 1,
		RuntimeType = 2,
	}
}
