/*
 * Runs a row of tabs, each Item tying a tab button to its content panel, an optional container and
 * an optional hot key. SetInfo gives item 0 the hero and item i skill slot i - 1, and hooks each
 * button so that a click or a hover reports to SelectTab or HideTab. SelectTab hides the
 * previously selected item before showing the new one and recording its index. OnShowBegin reopens
 * defaultTab immediately each time the component is shown.
 */
using System;
using MW2.Managers.SocialPlatforms;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using MW2.Database;
using MW2.UI.Input;

namespace MW2.UI.Mobile.Craft.Craft.Components {
    public class TabsComponent : WindowComponent {
        /// <summary>
        /// One tab entry set up in the inspector. SetInfo, SetCallback, Show and Hide return early
        /// without a button, so an entry with no button does nothing there.
        /// </summary>
        [Serializable]
        public class Item {
            public TabItemComponent button;
            public TabContentComponent content;
            public WindowComponent container;
            public HotKeyComponent hotKey;
            public bool hover;

            public void ShowHotKeys() {
                if (this.hotKey != null) this.hotKey.Show();
            }
            
            public void HideHotKeys() {
                if (this.hotKey != null) this.hotKey.Hide();
            }

            public void SetInfo(IProfile profile, ProfileHero profileHero, int skillSlotIndex) {
                if (this.button == null) return;
                this.button.SetInfo(profile, profileHero, skillSlotIndex);
                this.content.SetInfo(profile, profileHero, skillSlotIndex);
                // The hot key shows this item while pressed and hides it on release. It calls Show
                // and Hide directly, so TabsComponent's selected index is not updated.
                if (this.hotKey != null) this.hotKey.SetCallback(this.OnHotKey);
            }

            private void OnHotKey(Vector2 delta, bool pressed) {
                if (pressed) {
                    this.Show();
                } else {
                    this.Hide();
                }
            }

            public void SetCallback(Action<bool> callback) {
                if (this.button == null) return;
                // Hover items hand the bool callback to the button's hover handler, so they can
                // report either state; click items invoke it with true only.
                if (this.hover == true) {
                    this.button.SetCallbackHover(callback);
                } else {
                    this.button.SetCallback(() => { callback.Invoke(true); });
                }
            }

            public void Show(bool immediately = false) {
                if (this.button == null) return;
                var parameters = AppearanceParameters.Default().ReplaceImmediately(immediately);
                if (this.container != null) this.container.Show(parameters);
                // The open tab's button is disabled so it can't be clicked again; Hide enables it
                // once more.
                this.button.SetDisabled();
                this.content.Show(parameters);
            }

            public void Hide() {
                if (this.button == null) return;
                if (this.container != null) this.container.Hide();
                this.button.SetEnabled();
                this.content.Hide();
            }

        }

        public Item[] items;
        public int defaultTab;

        /// <summary>
        /// -1 means nothing is selected yet. HideTab ignores out-of-range indices, so the first
        /// SelectTab has nothing to hide.
        /// </summary>
        private int selectedIndex = -1;

        public override void OnShowBegin() {
            base.OnShowBegin();
            this.SelectTab(this.defaultTab, true);
        }

        public void ShowHotKeys() {
            for (int i = 0; i < this.items.Length; ++i) {
                this.items[i].ShowHotKeys();
            }
        }

        public void HideHotKeys() {
            for (int i = 0; i < this.items.Length; ++i) {
                this.items[i].HideHotKeys();
            }
        }

        public void SetInfo(IProfile profile, ProfileHero profileHero) {
            for (int i = 0; i < this.items.Length; ++i) {
                // A copy of i for the closure; without it every callback would see the loop
                // variable's final value.
                var idx = i;
                // Item 0 gets -1, which marks the hero tab; item 1 gets skill slot 0, item 2 slot
                // 1, and so on.
                var skillSlotIndex = i - 1;
                this.items[i].SetInfo(profile, profileHero, skillSlotIndex);
                this.items[i].SetCallback((state) => {
                    if (state == true) {
                        this.SelectTab(idx);
                    } else {
                        this.HideTab(idx);
                    }
                });
            }
        }

        public void HideTab() {
            this.HideTab(this.selectedIndex);
        }

        public void HideTab(int index) {
            if (index >= 0 && index < this.items.Length) {
                this.items[index].Hide();
            }
        }

        /// <summary>
        /// The index is not range-checked here, so it must be a valid item index.
        /// </summary>
        public void SelectTab(int index, bool immediately = false) {
            this.HideTab();
            this.items[index].Show(immediately);
            this.selectedIndex = index;
        }

    }
}
