/*
 * Attribute storing one help comment string for the member it decorates.
 */
using System;

namespace MW2.Managers.Console
{
	public class HelpAttribute : Attribute
	{
		public string comment;

		public HelpAttribute(string comment)
		{
			this.comment = comment;
		}
	}
}
