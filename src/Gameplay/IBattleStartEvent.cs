namespace MW2.Gameplay
{
	/// <summary>
	/// Manual window event sent when a battle starts.
	/// </summary>
	public interface IBattleStartEvent
	{
	}
}
