/*
 * UI component contract that takes an experience value.
 */
using MW2.Database;
using UnityEngine;
using UnityEngine.UI;
using Object = System.Object;

namespace MW2.UI.Components
{
	public interface IUserLevel
	{
		void SetExperience(int experience);
	}
}
