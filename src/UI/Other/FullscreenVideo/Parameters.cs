/*
 * Fullscreen video options: the video resource and a skip-on-press switch.
 */
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Other.FullscreenVideo
{
	public struct Parameters
	{
		public ResourceAuto resource;
		public bool         skipOnPress;
	}
}
