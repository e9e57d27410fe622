/*
 * Marks a difficulty button locked or unlocked by toggling its lock overlay and recoloring its
 * Disabled state, which the chooser also uses to mark the selected button.
 */
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.UI.Mobile.Campaign.CampaignMapInfo.Components
{
	public class ComplexityChooserButtonComponent : ButtonComponent
	{
		public WindowComponent lockContainer;
		public Color lockedColor;
		public Color defaultColor;
		
		public void SetUnlocked()
		{
			this.SetStateColor(ColorState.Disabled, this.defaultColor);
			this.lockContainer.Hide();
		}

		public void SetLocked()
		{
			this.SetStateColor(ColorState.Disabled, this.lockedColor);
			this.lockContainer.Show();
		}
	}
}
