/*
 * Shows a profile's things in slots, or a placeholder when there are none. With zero things the
 * placeholder appears and the slots hide immediately, without animation; otherwise the slots are
 * filled and each item has navigateOnDisabled turned off.
 */
namespace MW2.UI.Mobile.MainMenu.Components.Profile
{
	using MW2.Managers.SocialPlatforms;
	using MW2.UI.Mobile.Profile.Things.Components;
	using System;
	using UnityEngine.UI.Windows;
	using UnityEngine.UI.Windows.Components;
	public class ProfileThingsComponent : ButtonComponent
	{
		public ThingsSlotsComponent slots;

		public WindowComponent noElements;

		public void SetInfo(IProfile profile)
		{
			this.OnThingChanged(profile);
		}

		private void OnThingChanged(IProfile profile)
		{
			if (profile.things.Count() == 0)
			{
				this.noElements.Show();
				this.slots.Hide(AppearanceParameters.Default().ReplaceImmediately(true));
			}
			else
			{
				this.noElements.Hide();
				this.slots.Show();
				this.slots.SetInfo(profile.things, null, null, delegate(IInteractableComponent item)
				{
					(item as WindowComponentNavigation).navigateOnDisabled = false;
				});
			}
		}
	}
}
