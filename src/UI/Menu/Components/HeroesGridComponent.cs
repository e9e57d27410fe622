/*
 * A grid of hero buttons held in fixed slots, with an optional leading "all" or "random" button,
 * race filtering, locking and next/previous selection. Init drops items whose clientId is negative
 * and inserts a null entry at the front when ShowAll or ShowRandom is set. It then gives each slot
 * its prefab and builds the list. UpdateList fills the slots in order, skips items that fail the
 * race mask, and then re-applies the current selection. OnClick asks every slot to select and
 * invokes the callback only when the selection changes. LockHeroes marks the slots whose hero
 * appears in a given list.
 */
using UnityEngine;
using System;
using System.Linq;

using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Types;
using UnityEngine.UI.Windows.Components;

using UnityEngine.UI;

using UnityEngine.UI.Windows;

using MW2.Managers;
using MW2.Gameplay.Modules.Input;
using Rewired;

namespace MW2.UI.Menu.Components {
    using MW2.Database;
    using MW2.UI.Input;

    public class HeroesGridComponent : WindowComponent {

        /// <summary>
        /// One grid cell: a linker that builds a HeroComponent from the prefab chosen in Init, plus
        /// the hero the cell shows and whether it is locked.
        /// </summary>
        [System.Serializable]
        public class Slot {

            public LinkerComponent linker;

            private HeroComponent button;
            private HeroInfo heroInfo;
            private System.Action<HeroInfo> callback;

            private bool locked;

            public void Init(HeroComponent source) {

                this.linker.prefabNoResource = source;

            }

            public HeroInfo GetInfo() {
                
                return this.heroInfo;

            }

            public ButtonComponent GetButton() {
                
                return this.button;

            }

            public bool OnClick(HeroInfo heroInfo, bool forced = false) {

                // A locked slot responds only when the click is forced.
                if (this.locked == false || forced == true) {

                    this.linker.Get<HeroComponent>(ref this.button);
                    // The button is enabled only when both heroes are known and differ. For
                    // example, slot clientId 5 clicked with 5 is disabled and selected and returns
                    // true; clicked with 7 it is enabled and returns false.
                    if (this.button != null) this.button.SetEnabledState((this.heroInfo != null && heroInfo != null) && (this.heroInfo.clientId != heroInfo.clientId));
                    if (this.button != null) {

                        // A null on either side counts as a match, so OnClick(null) selects every
                        // unlocked slot whose button exists.
                        if (heroInfo == null || this.heroInfo == null || this.heroInfo.clientId == heroInfo.clientId) {

                            this.button.OnSelect();
                            return true;

                        }

                    }

                }

                return false;

            }

            public void Load(int index, HeroInfo heroInfo, System.Action<HeroInfo> callback, GenerateType generateType) {

                this.callback = callback;

                this.heroInfo = heroInfo;
                this.linker.Get<HeroComponent>(ref this.button);
                if (this.button != null) {

                    // The button is shown when the slot has a hero, or when it is slot 0 with
                    // ShowAll or ShowRandom set; that slot holds the leading null entry.
                    if (this.heroInfo != null || (index == 0 && ((generateType & GenerateType.ShowAll) != 0 || (generateType & GenerateType.ShowRandom) != 0))) {

                        this.button.SetCallback(() => {

                            if (this.callback != null) this.callback.Invoke(this.heroInfo);

                        });
                        this.button.SetInfo(this.heroInfo, generateType);
                        this.button.Show();

                    } else {

                        this.button.Hide();

                    }

                    // Without a hero, the whole cell is hidden unless its button is marked
                    // special.
                    if (this.heroInfo == null && this.button.specialButton == false) {
                        
                        this.linker.Hide();

                    } else {
                        
                        this.linker.Show();

                    }

                }

            }

            public bool IsLocked() {

                return this.locked;

            }

            /// <summary>
            /// Uses the button fetched by Load, so Load must have run first. The lock is cleared
            /// and then set again only if this slot's hero object is in the list.
            /// </summary>
            public void Lock(MW2.Managers.HeroesManager.HeroItem[] items) {

                this.locked = false;
                this.button.Unlock();
                foreach (var item in items) {

                    if (item.info == this.heroInfo) {

                        this.button.Lock();
                        this.button.SetEnabled();
                        this.locked = true;
                        break;

                    }

                }

                // Locked slots and empty slots both have their cell hidden.
                if (this.heroInfo == null || this.locked == true) {

                    this.linker.Hide();

                } else {

                    this.linker.Show();

                }

            }

        }

        [HeaderAttribute("Heroes Grid Component")]
        public GridLayoutGroup gridGroup;
        public HeroComponent allSource;
        public HeroComponent randomSource;
        public HeroComponent source;
        public Slot[] slots;
        public UnityEngine.UI.Windows.Components.ButtonComponent background;

        private MW2.Managers.HeroesManager.HeroItem[] items;
        private System.Action<HeroInfo> callback;
        private HeroInfo selected;
        private GenerateType generateType;
        private RaceInfo.Race mask;
        private bool inited;

        /// <summary>
        /// Bit flags that can be combined. With ShowAll | ShowRandom (3), Init uses allSource for
        /// the first slot because ShowAll is checked first.
        /// </summary>
        public enum GenerateType : byte {

            None = 0,

            ShowAll = 1 << 0,
            ShowRandom = 1 << 1,

            WithoutLocks = 1 << 2,

        }

        public void Init(MW2.Managers.HeroesManager.HeroItem[] items, System.Action<HeroInfo> callback, GenerateType generateType = GenerateType.None) {

            // The filtering works on a copy, so the caller's array is left unchanged.
            var itemsCopy = items.ToList();
            itemsCopy.RemoveAll(x => x.info.clientId < 0);
            items = itemsCopy.ToArray();
            
            this.generateType = generateType;
            this.callback = callback;
            if ((this.generateType & GenerateType.ShowAll) != 0 ||
                (this.generateType & GenerateType.ShowRandom) != 0) {

                var itemsList = items.ToList();
                // The leading null takes index 0 for the all or random button and shifts every
                // hero up by one.
                itemsList.Insert(0, null);
                this.items = itemsList.ToArray();

            } else {

                this.items = items;

            }

            for (int i = 0; i < this.slots.Length; ++i) {

                var slotSrc = this.source;
                if (i == 0) {

                    if ((this.generateType & GenerateType.ShowAll) != 0) {

                        slotSrc = this.allSource;

                    } else if ((this.generateType & GenerateType.ShowRandom) != 0) {

                        slotSrc = this.randomSource;

                    }

                }

                this.slots[i].Init(slotSrc);

            }

            this.inited = true;
            this.UpdateList();

        }

        public void SelectNext() {
            
            if (this.IsAllLocked() == true) return;

            // If the selection is not found, currentIndex stays -1 and the increment below moves
            // it to 0.
            var currentIndex = -1;
            for (int i = 0; i < this.items.Length; ++i) {

                if (this.items[i].info == this.selected) {
                    
                    currentIndex = i;
                    break;

                }

            }

            ++currentIndex;
            // With 5 items and the selection at 4, the index becomes 5 and is clamped to 4. That
            // re-selects the same hero, which OnClick treats as no change.
            currentIndex = Mathf.Clamp(currentIndex, 0, this.items.Length - 1);
            if (this.slots[currentIndex].IsLocked() == false) {
                
                this.OnClick(this.items[currentIndex].info, false);

            }

        }

        public void SelectPrev() {

            if (this.IsAllLocked() == true) return;

            var currentIndex = -1;
            for (int i = 0; i < this.items.Length; ++i) {

                if (this.items[i].info == this.selected) {
                    
                    currentIndex = i;
                    break;

                }

            }

            --currentIndex;
            // Moving back from index 0 gives -1, which is clamped to 0. A selection that is not
            // found gives -2, which is also clamped to 0.
            currentIndex = Mathf.Clamp(currentIndex, 0, this.items.Length - 1);
            if (this.slots[currentIndex].IsLocked() == false) {
                
                this.OnClick(this.items[currentIndex].info, false);

            }

        }

        public void SetColumnsCount(int count) {

            this.gridGroup.constraintCount = count;

        }

        public void LockHeroes(MW2.Managers.HeroesManager.HeroItem[] items) {
            
            for (int i = 0; i < this.slots.Length; ++i) {

                this.slots[i].Lock(items);

            }

        }

        /// <summary>
        /// Also returns true when the grid has no slots.
        /// </summary>
        public bool IsAllLocked() {
            
            for (int i = 0; i < this.slots.Length; ++i) {

                if (this.slots[i].IsLocked() == false) {

                    return false;

                }

            }

            return true;

        }

        public Slot GetSelectedSlot() {
            
            // Matches by reference. A null selection matches the first slot that has no hero.
            return this.slots.FirstOrDefault(x => x.GetInfo() == this.GetSelected());

        }

        public HeroInfo GetSelected() {
            return this.selected;
        }

        public void OnClick(HeroInfo heroInfo) {

            this.OnClick(heroInfo, forced: false);

        }

        public void OnClick(HeroInfo heroInfo, bool forced) {

            var allow = false;
            // Every slot is visited. After the first accepting slot, selected equals heroInfo, so
            // the callback fires at most once per click.
            for (int i = 0; i < this.slots.Length; ++i) {

                if (this.slots[i].OnClick(heroInfo, forced: forced) == true &&
                    this.selected != heroInfo) {

                    allow = true;
                    this.selected = heroInfo;

                }

            }

            if (allow == true && this.callback != null) this.callback.Invoke(heroInfo);

        }

        public override void OnShowBegin() {

            base.OnShowBegin();

            // Each show resets the filter to no race and hides the background button.
            this.ApplyFilter(RaceInfo.Race.None);
            if (this.background != null) {

                this.background.Hide();

            }

        }

        public override void OnShowEnd() {

            base.OnShowEnd();

            this.ApplyFilter(RaceInfo.Race.None);
            if (this.background != null) {

                this.background.Hide();

            }

        }
        
        public void SetBackgroundCallback(Action callback) {

            if (this.background != null) {

                // A null callback hides the background and leaves any earlier callback attached to
                // it.
                if (callback != null) this.background.SetCallback(() => callback());
                this.background.ShowHide(callback != null);

            }

        }

        public void UpdateList() {

            if (this.inited == false) return;
            
            var itemIndex = 0;
            for (int i = 0; i < this.slots.Length; ++i) {

                // itemIndex runs ahead of i when items are filtered out. Past the end of the list,
                // or on the null entry, the slot gets no hero.
                var heroInfo = (itemIndex >= this.items.Length || this.items[itemIndex] == null ? null : this.items[itemIndex].info);
                // A hero passes when all of its race bits are in the mask. For example, mask
                // 0b0110 accepts race bits 0b0010 but rejects 0b0011. Race.None turns filtering
                // off.
                if (heroInfo != null && this.mask != RaceInfo.Race.None && (this.mask & heroInfo.race.raceType) != heroInfo.race.raceType) {

                    heroInfo = null;
                    // Decrementing i keeps the same slot for the next item.
                    --i;
                    ++itemIndex;

                } else {

                    this.slots[i].Load(i, heroInfo, this.OnClick, this.generateType);
                    ++itemIndex;

                }

            }

            // The argument equals the current selection, so the callback is not invoked; only the
            // buttons' enabled and selected states are refreshed.
            this.OnClick(this.selected);

        }

        public void ApplyFilter(RaceInfo.Race mask) {

            this.mask = mask;
            this.UpdateList();

        }

    }

}
