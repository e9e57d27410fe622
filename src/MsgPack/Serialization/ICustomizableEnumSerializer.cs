/*
 * Enum serializer that returns a copy set to another EnumSerializationMethod.
 */
namespace MsgPack.Serialization
{
	internal interface ICustomizableEnumSerializer
	{
		ICustomizableEnumSerializer GetCopyAs(EnumSerializationMethod method);
	}
}
