/*
 * UI component contract to set a name and read it back.
 */
using MW2.Database;
using UnityEngine;
using UnityEngine.UI;
using Object = System.Object;

namespace MW2.UI.Components
{
	public interface IUserName
	{
		void   SetName(string name);
		string GetName();
	}
}
