/*
 * Gameplay window contract giving access to its HUD screen, background image component and scene
 * light transform.
 */
using MW2.Gameplay.Modules.AI;
using MW2.Managers.Console;
using MW2.UI.Gameplay;
using MW2.UI.Gameplay.HUD;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Gameplay.Gameplay
{
	public interface IGameplayScreen : IWindow, IWindowObject
	{
		HUD.HUDScreen GetHUD();
		ImageComponent GetBackground();
		Transform GetSceneLight();
	}
}
