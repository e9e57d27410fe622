/*
 * A profile-thing list item for streamers. It shows the caption and offers a custom action: a
 * button labelled from the streamer's button key that opens the streamer's url. The action is
 * offered only when that url is non-empty.
 */
using MW2.Database.Things;
using MW2.Managers.SocialPlatforms;
using System;

namespace MW2.UI.Mobile.Profile.Things.Components.Types {

    using UnityEngine;
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Components;
    using UnityEngine.UI.Windows.Plugins.Localization;
    using UnityEngine.UI.Windows.Plugins.Services;
    using MW2.Managers;

    public class ThingItemStreamerComponent : ThingItemComponent {

        public TextComponent caption;

		public override void SetInfo(ProfileThings things, ProfileThings.ProfileThing thing, Action<ProfileThings.ProfileThing> onClick, bool isActive = true) {
            base.SetInfo(things, thing, onClick, isActive);

            this.caption.SetText(thing.caption);
        }

		public override LocalizationKey GetCustomActionCaption(ProfileThings.ProfileThing thing) {
            // Every override here expects thing.data to be a ThingStreamer; any other type gives
            // null from the cast and then throws.
            var streamer = (thing.data as ThingStreamer);
            // streamer.button is a localization key, not display text.
            return new LocalizationKey(streamer.button);
        }

        public override bool HasCustomAction(ProfileThings.ProfileThing thing) {
            var streamer = (thing.data as ThingStreamer);
            // An empty or null url means no custom action is offered for this thing.
            return string.IsNullOrEmpty(streamer.url) == false;
        }

        public override void DoCustomAction(ProfileThings.ProfileThing thing) {
            var streamer = (thing.data as ThingStreamer);
            // This opens the url through Application.OpenURL, outside the game.
            Application.OpenURL(streamer.url);
        }

    }
}
