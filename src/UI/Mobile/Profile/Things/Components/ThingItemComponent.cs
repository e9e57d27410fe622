/*
 * Shows one profile thing as a clickable button. SetInfo wires the click to hand the thing back,
 * loads its icon, then calls UpdateInfo to toggle the in-slot and selected markers. The virtual
 * custom-action members default to no action; the detail panel queries them for the thing it
 * shows.
 */
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Localization;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Windows;

namespace MW2.UI.Mobile.Profile.Things.Components
{
    using Managers.SocialPlatforms;
    using UnityEngine.UI.Windows.Components;

    public class ThingItemComponent : UnityEngine.UI.Windows.Components.ButtonComponent
    {
        public UnityEngine.UI.Windows.WindowComponent inSlotsContainer;
        public UnityEngine.UI.Windows.WindowComponent selectedContainer;

        public UnityEngine.UI.Windows.Components.ImageComponent icon;

        /// <summary>
        /// Set by SetInfo and read by UpdateInfo; while false, both marker containers stay hidden.
        /// </summary>
        private bool isActive = false;

        public virtual void SetInfo(ProfileThings things, ProfileThings.ProfileThing thing, Action<ProfileThings.ProfileThing> onClick, bool isActive = true)
        {
            this.isActive = isActive;

            // With a null onClick no callback is attached, which is how the detail view shows a
            // thing that is not meant to be clicked.
            if (onClick != null)
            {
                this.SetCallback(() =>
                {
                    onClick(thing);
                });
            }

            ThingsManager.SetImage(this.icon, things.imagePath, thing);

            this.UpdateInfo(things, thing);
        }

        public void UpdateInfo(ProfileThings things, ProfileThings.ProfileThing thing)
        {
            var status = true;
            // Shown only when the item is active and the thing occupies a slot; an active item
            // whose thing is in no slot hides it.
            if (this.inSlotsContainer != null) this.inSlotsContainer.ShowHide(this.isActive == true && things.IsContainsInSlot(thing) == status);

            if (this.selectedContainer != null) this.selectedContainer.ShowHide(this.isActive);
        }

        /// <summary>
        /// ThingsComponent reads this caption only after HasCustomAction returns true for the same
        /// thing.
        /// </summary>
        public virtual LocalizationKey GetCustomActionCaption(ProfileThings.ProfileThing thing)
        {
            return default(LocalizationKey);
        }

        public virtual bool HasCustomAction(ProfileThings.ProfileThing thing)
        {
            return false;
        }

        public virtual void DoCustomAction(ProfileThings.ProfileThing thing)
        {
            
        }

    }
}
