namespace MW2.Extensions
{
	/// <summary>
	/// Base of every snapshot class that the battle state keeps (the nested <c>Values</c> classes),
	/// and of the containers that hold them.
	/// </summary>
	public class ValuesBase
	{
	}
}
