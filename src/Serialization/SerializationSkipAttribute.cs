using System;

namespace Serialization
{
	/// <summary>
	/// Marks a field that is not saved with its object.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class SerializationSkipAttribute : Attribute
	{
	}
}
