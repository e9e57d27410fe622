/*
 * A profile-thing list item for seasons. It shows the season's place from thing.data and the
 * thing's caption, after the base ThingItemComponent setup.
 */
using MW2.Database.Things;
using MW2.Managers.SocialPlatforms;
using System;

namespace MW2.Menu.ProfilePopup.Components.Things.Types {

    using UnityEngine;
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Components;
    using UnityEngine.UI.Windows.Plugins.Localization;
    using UnityEngine.UI.Windows.Plugins.Services;
    using MW2.Managers;

    public class ThingItemSeasonComponent : ThingItemComponent {

        public TextComponent place;
        public TextComponent caption;

		public override void SetInfo(ProfileThings things, ProfileThings.ProfileThing thing, Action<ProfileThings.ProfileThing> onClick, bool isActive = true) {
			
            base.SetInfo(things, thing, onClick, isActive);

            // thing.data must be a ThingSeason. If it is not, the as cast yields null and reading
            // season.place throws NullReferenceException.
            var season = (thing.data as ThingSeason);
            this.place.SetValue(season.place);
            
            this.caption.SetText(thing.caption);
            
		}

	}

}
