/*
 * Attribute storing one alternative name string in its name field.
 */
using System;

namespace MW2.Managers.Console
{
	public class AliasAttribute : Attribute
	{
		public string name;

		public AliasAttribute(string name)
		{
			this.name = name;
		}
	}
}
