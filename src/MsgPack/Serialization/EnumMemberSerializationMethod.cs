/*
 * Per-member enum choice: Default 0, then ByName 1 and ByUnderlyingValue 2.
 */
namespace MsgPack.Serialization
{
	public enum EnumMemberSerializationMethod
	{
		Default           = 0,
		ByName            = 1,
		ByUnderlyingValue = 2,
	}
}
