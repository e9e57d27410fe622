/*
 * Marker attribute with no data; only its presence can be checked.
 */
using System;

namespace MW2.Managers.Console
{
	
	public class ExecutableAttribute : Attribute
	{
		public ExecutableAttribute()
		{

		}
	}
}
