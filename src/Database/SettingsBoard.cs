namespace MW2.Database
{
	/// <summary>
	/// Network switches kept in the database: TCP logging, the emulator or local servers, real
	/// matches, and an artificial delay (delayMs, while delayTcp is on) for outgoing game TCP
	/// messages.
	/// </summary>
	public class SettingsBoard : DatabaseItem<SettingsBoard>
	{
		public bool logTcp;
		public bool inEmulator;
		public bool inLocal;
		public bool realMatch;
		public bool delayTcp;
		public int delayMs;
	}
}
