/*
 * Drives the things list together with a detail panel for the selected thing and a slot picker for
 * putting that thing into a slot. Init must run first: it stores the profile and the slot
 * callback, resolves both action buttons from their linkers, and builds the list with nothing
 * selected. Selecting an item stores it and calls UpdateInfo, which rebuilds the detail panel. The
 * action button opens ThingsSlotsComponent, and choosing a slot passes the slot id and thing to
 * the callback. The callback's continuation refreshes the view once the caller is done.
 */
using MW2.Managers;
using MW2.Managers.SocialPlatforms;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Modules;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Windows;

namespace MW2.UI.Mobile.Profile.Things.Components
{
    public class ThingsComponent : ThingsListComponent
    {
        public UnityEngine.UI.Windows.WindowComponent selectedContainer;
        public UnityEngine.UI.Windows.WindowComponent notSelectedContainer;

        private UnityEngine.UI.Windows.Components.ButtonComponent selectedAction;
        public UnityEngine.UI.Windows.Components.LinkerComponent selectedActionLinker;

        private UnityEngine.UI.Windows.Components.ButtonComponent selectedCustomAction;
        public UnityEngine.UI.Windows.Components.LinkerComponent selectedCustomActionLinker;

        public ThingsSlotsComponent slots;

        public UnityEngine.UI.Windows.Components.LinkerComponent selectedElement;
        public UnityEngine.UI.Windows.Components.TextComponent selectedText;

        private IProfile profile;
        private ProfileThings.ProfileThing selectedThing;

        /// <summary>
        /// Receives the slot id, the thing and a continuation; the continuation calls UpdateInfo,
        /// so the caller must invoke it for the view to refresh.
        /// </summary>
        private Action<int, ProfileThings.ProfileThing, System.Action> callback;

        public IWindowNavigation GetNavigationDefault()
        {
            // While the slot picker is open, navigation starts in it; otherwise it starts on the
            // first list item.
            if (this.slots.IsVisible() == true)
            {
                return this.slots.GetNavigationDefault();
            }

            return this.GetItem<IWindowNavigation>(0);
        }

        public void Init(IProfile profile, Action<int, ProfileThings.ProfileThing, System.Action> callback)
        {
            this.profile = profile;
            this.callback = callback;

            this.selectedThing = null;

            this.selectedActionLinker.Get(ref this.selectedAction);
            this.selectedAction.SetCallback(() => this.OnActionClick());

            this.selectedCustomActionLinker.Get(ref this.selectedCustomAction);
            this.selectedCustomAction.SetCallback(() => this.OnCustomActionClick());

            this.UpdateInfo(this.profile.things);
            // Built with no selection, so every item starts enabled and UpdateInfo has just hidden
            // the detail container.
            this.SetInfo(this.profile.things, this.selectedThing, x => this.OnSelect(x));
        }

        public void OnSelect(ProfileThings.ProfileThing thing)
        {
            this.selectedThing = thing;
            this.UpdateInfo(this.profile.things);
        }

        void OnCustomActionClick()
        {
            // The custom action belongs to the component loaded for the detail view, so the
            // thing's single view prefab decides what it does.
            this.selectedElement.Get<ThingItemComponent>().DoCustomAction(this.selectedThing);
        }

        void OnActionClick()
        {
            var things = this.profile.things;
            // Things already in a slot get no picker; UpdateInfo also hides the action button for
            // them.
            if (things.IsContainsInSlot(this.selectedThing) == false)
            {
                var consoleKeys = this.GetWindow().GetModule<ConsoleKeys>();
                this.slots.SetInfo(things, this.selectedThing,
                    (slotId, _thing) =>
                    {
                        // The picker and the action button are hidden before the callback runs;
                        // the continuation's UpdateInfo then decides again whether the button
                        // shows.
                        this.slots.Hide();
                        this.selectedActionLinker.Hide();

                        if (this.callback != null)
                        {
                            this.callback(slotId, _thing, () =>
                            {
                                this.UpdateInfo(things);
                            });
                        }

                        if (consoleKeys != null) consoleKeys.ChangeInput();
                    });

                this.slots.Show();
                if (consoleKeys != null) consoleKeys.ChangeInput();
            }
        }

        public override void UpdateInfo(ProfileThings things)
        {
            base.UpdateInfo(things);

            if (this.selectedThing != null)
            {
                // Computed before the hide starts; the action button is offered only when the
                // shown profile belongs to the local user.
                var isMe = SocialUtils.GetActive().GetLocalProfile().serverUserId == this.profile.serverUserId;
                // The detail element is swapped only after its hide finishes: it is unloaded,
                // pointed at the thing's single view prefab, filled and shown again.
                this.selectedElement.Hide(() =>
                {
                    this.selectedElement.Unload();
                    this.selectedElement.prefabResource = new UnityEngine.UI.Windows.ResourceAuto(this.selectedThing.info.viewSingle);
                    var comp = this.selectedElement.Get<ThingItemComponent>();
                    // No click handler is attached to the detail copy; isActive keeps its default
                    // of true, so its markers can show.
                    comp.SetInfo(things, this.selectedThing, null);

                    this.selectedText.SetText(this.selectedThing.description);

                    // Offered only online, on the viewer's own profile, and for a thing not yet in
                    // a slot.
                    this.selectedActionLinker.ShowHide(SocialUtils.IsOfflineMode() == false && isMe == true && things.IsContainsInSlot(this.selectedThing) == false);

                    this.selectedElement.Get<WindowComponentNavigation>().navigationType = NavigationType.None;

                    if (comp.HasCustomAction(this.selectedThing) == true)
                    {
                        this.selectedCustomActionLinker.ShowHide(SocialUtils.IsOfflineMode() == false);
                        this.selectedCustomAction.SetText(comp.GetCustomActionCaption(this.selectedThing));
                    }
                    else
                    {
                        this.selectedCustomActionLinker.Hide();
                    }

                    this.selectedElement.Show();
                });

                this.selectedContainer.Show();
                this.notSelectedContainer.Hide();
            }
            else
            {
                this.selectedContainer.Hide();
                this.notSelectedContainer.Show();
            }
        }

    }
}
