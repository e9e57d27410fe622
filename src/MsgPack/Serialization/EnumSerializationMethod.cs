/*
 * Enum encoding choice: by name 0 or by underlying value 1.
 */
namespace MsgPack.Serialization
{
	public enum EnumSerializationMethod
	{
		ByName            = 0,
		ByUnderlyingValue = 1,
	}
}
