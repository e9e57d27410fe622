namespace MW2.Managers
{
	/// <summary>
	/// Where the player is, as sent with the chat state (byte).
	/// </summary>
	public enum ChatWhereIs : byte
	{
		Idle = 0,
	}
}
