/*
 * DateTime encoding choice: Native 0 or UnixEpoc 1.
 */
namespace MsgPack.Serialization
{
	public enum DateTimeConversionMethod
	{
		Native   = 0,
		UnixEpoc = 1,
	}
}
