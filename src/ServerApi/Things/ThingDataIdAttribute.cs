using System;

namespace MW2.ServerApi.Things
{
	/// <summary>
	/// Ties a thing data class to its thing type (one of ThingIds).
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class ThingDataIdAttribute : Attribute
	{
		public string Id { get; set; }
	}
}
