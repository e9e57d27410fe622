/*
 * Steam audio playback states, Undefined 0 to Idle 3.
 */
namespace Steamworks
{
	public enum AudioPlayback_Status
	{
		AudioPlayback_Undefined = 0,
		AudioPlayback_Playing = 1,
		AudioPlayback_Paused = 2,
		AudioPlayback_Idle = 3,
	}
}
