/*
 * Parameterless callback contract run through Invoke, for replay threading.
 */
namespace MW2.Managers.Replays.Thread
{
	public interface ICallback
	{
		void Invoke();
	}
}
