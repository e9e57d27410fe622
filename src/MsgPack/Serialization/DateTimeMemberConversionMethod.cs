/*
 * Per-member DateTime choice: Default 0 comes before Native 1 and UnixEpoc 2.
 */
namespace MsgPack.Serialization
{
	public enum DateTimeMemberConversionMethod
	{
		Default  = 0,
		Native   = 1,
		UnixEpoc = 2,
	}
}
