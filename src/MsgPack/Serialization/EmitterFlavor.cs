/*
 * Internal serializer emitter variants, numbered 0 through 4.
 */
namespace MsgPack.Serialization
{
	internal enum EmitterFlavor
	{
		ContextBased    = 0,
		FieldBased      = 1,
		ExpressionBased = 2,
		CodeDomBased    = 3,
		ReflectionBased = 4,
	}
}
