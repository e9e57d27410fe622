namespace MW2
{
	/// <summary>
	/// Kind of message the info window shows; it picks the window's header. WARNING and Warning
	/// are both written by callers and mean the same.
	/// </summary>
	public enum MessageType : byte
	{
		ERROR,
		WARNING,
		Warning = WARNING,
		Info,
		Attention,
	}
}
