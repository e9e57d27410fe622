using System;

namespace Serialization
{
	/// <summary>
	/// Marks a field that holds a link to an object of the scene.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class SerializationSceneLinkAttribute : Attribute
	{
	}
}
