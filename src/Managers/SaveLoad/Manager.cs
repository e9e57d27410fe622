namespace MW2.Managers.SaveLoad
{
	/// <summary>
	/// The save/load manager that GameManager.Setup registers (as Manager, from its using of
	/// this namespace) between the maps and the multiplayer managers. It keeps no state of its
	/// own; its setup phases are the base ones, each calling back at once.
	/// </summary>
	public class Manager : BaseManager<Manager>
	{
		public Manager() : base()
		{
		}
	}
}
