/*
 * Shows a hero's icon at the configured size, then passes the profile and hero to the craft
 * component to display the hero's charges.
 */
using MW2.Database;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using MW2.Managers;
using MW2.Managers.Multiplayer;
using MW2.Managers.SocialPlatforms;
using MW2.UI.Mobile.Craft.Craft.Components;

namespace MW2.UI.Mobile.Multiplayer.RechargeVariants.Components {
	public class HeroChargesInfoComponent : WindowComponent {
		/// <summary>
		/// The size requested from the hero info when its icon is fetched.
		/// </summary>
		public IconSize iconSize;

		public ImageComponent icon;
		public CraftComponent craftComponent;

		#region Methods
		public void SetInfo( IProfile profile, ProfileHero profileHero ) {
			// icon
			icon.SetImage( profileHero.info.GetIcon( iconSize ) );

			// charges
			craftComponent.SetInfo(profile, profileHero);
		}
		#endregion
	}
}
