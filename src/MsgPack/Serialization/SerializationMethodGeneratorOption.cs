/*
 * Generator options: CanDump 0, CanCollect 1, Fast 2.
 */
namespace MsgPack.Serialization
{
	public enum SerializationMethodGeneratorOption
	{
		CanDump    = 0,
		CanCollect = 1,
		Fast       = 2,
	}
}
