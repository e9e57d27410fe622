using System;

namespace Serialization
{
	/// <summary>
	/// Marks a field that holds a link to another object, not a value of its own.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class SerializationLinkAttribute : Attribute
	{
	}
}
