/*
 * Presents the profile's slots as a picker. Each configured slot shows either the thing it holds
 * or an empty-slot prefab, and clicking either reports that slot's id together with the thing
 * being placed. SetInfo rebuilds every slot on each call and stores the callback; with a null
 * callback all slot buttons are disabled and the picker is view only. The close button only hides
 * the panel and reports nothing.
 */
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using MW2.UI.Mobile.Profile.Things.Components;
using UnityEngine.UI.Windows.Components;
using UnityEngine;
using UnityEngine.Extensions;
using UnityEngine.UI;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Plugins.Flow;
using System;

namespace MW2.UI.Mobile.Profile.Things.Components
{
    using Managers.SocialPlatforms;
    using MW2.Managers;
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Components;

    public class ThingsSlotsComponent : UnityEngine.UI.Windows.WindowComponent
    {
        [System.Serializable]
        public class Slot
        {
            public int id;
            public UnityEngine.UI.Windows.Components.LinkerComponent linker;
        }

        public UnityEngine.UI.Windows.Components.ButtonComponent closeButton;

        public UnityEngine.UI.Windows.ResourceAuto emptySlotSource;

        public Slot[] slots;
        private System.Action<int, ProfileThings.ProfileThing> callback;

        public IWindowNavigation GetNavigationDefault()
        {
            // Requires at least one configured slot.
            return this.slots[0].linker.Get<IWindowNavigation>();
        }

        public void SetInfo(ProfileThings things, ProfileThings.ProfileThing selectedThing, Action<int, ProfileThings.ProfileThing> callback, Action<UnityEngine.UI.Windows.Components.IInteractableComponent> onItemDraw = null)
        {
            this.callback = callback;

            if (this.closeButton != null) this.closeButton.SetCallback(() =>
            {
                this.Hide();
            });

            for (int i = 0; i < this.slots.Length; ++i)
            {
                UnityEngine.UI.Windows.Components.ButtonComponent item = null;
                var isEmpty = true;
                var mySlot = this.slots[i];
                var slotId = mySlot.id;
                var slotInfo = things.GetSlotById(slotId);
                // A slot counts as empty when the profile has no entry for its id or the entry's
                // thing id does not resolve to a thing.
                if (slotInfo != null)
                {
                    var currentThing = things.GetById(slotInfo.thingId);
                    if (currentThing != null)
                    {
                        mySlot.linker.Unload();
                        mySlot.linker.prefabResource = new UnityEngine.UI.Windows.ResourceAuto(currentThing.info.view);
                        var comp = mySlot.linker.Get<ThingItemComponent>();
                        comp.SetInfo(things, currentThing, (_thing) =>
                        {
                            // The thing already in the slot is not passed on: the callback
                            // receives selectedThing, the thing being placed.
                            this.OnSlotChoose(slotInfo.id, selectedThing);
                        }, this.callback != null);

                        item = comp;
                        
                        if (onItemDraw != null) onItemDraw(comp);

                        isEmpty = false;
                    }
                }

                if (isEmpty == true)
                {
                    mySlot.linker.Unload();
                    mySlot.linker.prefabResource = new UnityEngine.UI.Windows.ResourceAuto(this.emptySlotSource);
                    
                    item = mySlot.linker.Get<ButtonComponent>();
                    item.SetCallback(() =>
                    {
                        this.OnSlotChoose(slotId, selectedThing);
                    });
                    
                    if (onItemDraw != null) onItemDraw(item);
                }

                // Applies to filled and empty slots alike, overriding whatever state the prefab
                // had.
                item.SetEnabledState(this.callback != null);
            }
        }

        void OnSlotChoose(int slotId, ProfileThings.ProfileThing thing)
        {
            // Null-checked because SetInfo may be called without a callback.
            if (this.callback != null) this.callback(slotId, thing);
        }

    }
}
