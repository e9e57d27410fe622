/*
 * Replay history entry as raw bytes plus a reference file name.
 */
namespace MW2.Managers.Replays
{
	public interface IReplayHistoryData
	{
		byte[] data          { get; }
		string referenceFileName { get; }
	}
}
