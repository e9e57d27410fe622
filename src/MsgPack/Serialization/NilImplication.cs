/*
 * Nil handling choice: MemberDefault 0, Null 1, Prohibit 2.
 */
namespace MsgPack.Serialization
{
	public enum NilImplication
	{
		MemberDefault = 0,
		Null          = 1,
		Prohibit      = 2,
	}
}
