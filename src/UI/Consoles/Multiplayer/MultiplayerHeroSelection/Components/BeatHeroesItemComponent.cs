/*
 * Shows one hero icon with its value and hides the value text at zero. SetInfo returns true only
 * for a zero value, and BeatHeroesComponent.UpdateList combines these results over all items.
 */
using UnityEngine;
using UnityEngine.UI.Windows;
using MW2.Database;
using MW2.ServerApi;
using UnityEngine.UI.Windows.Components;
using MW2.Managers;

namespace MW2.UI.Consoles.Multiplayer.MultiplayerHeroSelection.Components
{
	public class BeatHeroesItemComponent : WindowComponent
	{
		public ImageComponent image;
		public TextComponent value;

		public bool SetInfo(Hero90ResponseTO.Item data)
		{
			this.image.SetImage(HeroesManager.GetInfo(data.heroId).GetIcon(IconSize.Small));
			this.value.SetValue(data.value);
			this.value.ShowHide(data.value > 0);

			return data.value == 0;
		}
	}
}
