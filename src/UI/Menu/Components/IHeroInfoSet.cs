/*
 * Menu component, also a window object, that receives a HeroInfo through SetInfo.
 */
using MW2.Database;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Menu.Components
{
	public interface IHeroInfoSet : IComponent, IComponentElement, IWindowObject
	{
		void SetInfo(HeroInfo info);
	}
}
