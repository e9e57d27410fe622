/*
 * Base ScriptableObject for map modules; Unload does nothing unless a module overrides it.
 */
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Extensions;

namespace MW2.Database
{
	public abstract class MapModuleBase : ScriptableObject, IUnloadableItem, IDatabaseItemModule, IProjectDependency
	{
		public virtual void Unload() { }
	}
}
