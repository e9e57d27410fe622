/*
 * Fills a list with one item per profile thing, each item loading its own view prefab. It keeps
 * the last clicked item disabled to mark the current choice. UpdateInfo refreshes existing items
 * by position, so it assumes the list order still matches things.GetByIndex.
 */
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using UnityEngine.UI.Windows.Components;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Extensions;
using UnityEngine.UI;
using UnityEngine.UI.Windows;

namespace MW2.UI.Mobile.Profile.Things.Components
{
    using Managers.SocialPlatforms;
    using UnityEngine.UI.Windows.Components;

    public class ThingsListComponent : UnityEngine.UI.Windows.Components.ListComponent
    {
        /// <summary>
        /// Negative means one item per thing; zero or more fixes the item count, whatever the
        /// number of things.
        /// </summary>
        public int maxCount = -1;

        /// <summary>
        /// Last item clicked; it is re-enabled when another item is clicked.
        /// </summary>
        private UnityEngine.UI.Windows.Components.ButtonComponent prevSelected;

        public virtual void UpdateInfo(ProfileThings things)
        {
            var items = this.GetItems<LinkerComponent>();
            for (int i = 0; i < items.Count; ++i)
            {
                var thing = things.GetByIndex(i);
                var item = items[i];

                var elem = item.Get<ThingItemComponent>();
                elem.UpdateInfo(things, thing);
            }
        }

        public void SetInfo(ProfileThings things, ProfileThings.ProfileThing selected, Action<ProfileThings.ProfileThing> onSelect)
        {
            this.BeginLoad();
            
            this.SetItemsAsync<LinkerComponent>(this.maxCount < 0 ? things.Count() : this.maxCount, () =>
            {
                this.EndLoad();
            }, (item, index) =>
            {
                var thing = things.GetByIndex(index);

                item.SetTransformAs(this.source);
                item.prefabResource = new UnityEngine.UI.Windows.ResourceAuto(thing.info.view);
                var elem = item.Get<ThingItemComponent>();
                elem.SetInfo(things, thing, (selectedThing) =>
                {
                    // Clicking A then B re-enables A and disables B, so after any click exactly
                    // one clicked item is disabled.
                    if (this.prevSelected != null) this.prevSelected.SetEnabled();

                    this.prevSelected = elem;
                    this.prevSelected.SetDisabled();
                    onSelect(selectedThing);
                }, true);
                
                // A preselected thing is matched by id and starts disabled; with null, every item
                // starts enabled.
                if (selected != null)
                {
                    elem.SetEnabledState(thing.id != selected.id);
                }
                else
                {
                    elem.SetEnabled();
                }
            });
                
        }
        
    }
}
