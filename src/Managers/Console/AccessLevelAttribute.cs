/*
 * Attribute storing one AccessGroup value in its public group field.
 */
using System;

namespace MW2.Managers.Console
{
	public class AccessLevelAttribute : Attribute
	{
		public AccessGroup group;

		public AccessLevelAttribute(AccessGroup group)
		{
			this.group = group;
		}
	}
}
