/*
 * A profile-thing list item that shows only the thing's caption, on top of what
 * ThingItemComponent.SetInfo sets up.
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

    public class ThingItemCustomNoTextComponent : ThingItemComponent {

        public TextComponent caption;

        public override void SetInfo(ProfileThings things, ProfileThings.ProfileThing thing, Action<ProfileThings.ProfileThing> onClick, bool isActive = true) {
            // The base SetInfo runs first, then the caption is filled from thing.caption.
            base.SetInfo(things, thing, onClick, isActive);
            this.caption.SetText(thing.caption);
        }

    }
}
