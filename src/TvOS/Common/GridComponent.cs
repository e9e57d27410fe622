/*
 * Builds a grid of buttons from GridListInfo and shows it after their images load.
 * GridComponent.SetInfo creates one GridItemComponent per entry and binds it to that entry and the
 * shared click callback. It then passes each item's Load to ME.Utilities.CallInSequence, whose
 * completion callback shows the grid. Each item also recomputes its enabled look whenever offline
 * mode changes, listening only between show and hide.
 */
using System;
using MW2.Managers;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Animations;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.TvOS.Common {
    public class GridComponent : ListComponent {

        public void SetInfo(GridListInfo info, System.Action<GridItemInfo> callback) {
            
            this.SetItems<GridItemComponent>(info.items.Length, (item, index) => {
                item.SetInfo(info.items[index], callback);
                this.GetItem(index).DoResetState();
            });
            
            ME.Utilities.CallInSequence(() => {

                // If the window was deactivated while the images loaded, the grid is left unshown.
                if (this.GetWindow().isActiveAndEnabled) {
                    this.Show(AppearanceParameters.Default().ReplaceForced(true).ReplaceResetAnimation(true));
                }

            }, this.GetItems<LinkerComponent>(), (item, c) => {
                item.Get<GridItemComponent>().Load(c);
            }, false);

        }

    }

}

namespace MW2.TvOS.Common {

    using Extensions;
    using MW2.Database;
    using MW2.Managers;
    using UnityEngine.UI.Extensions;

    public class GridItemComponent : ButtonComponent {

        private GridItemInfo info;

        public Material disabledMaterial;
        
        public void SetInfo(GridItemInfo info, System.Action<GridItemInfo> callback) {

            this.info = info;
            this.SetText(info.caption);
            // The callback reads the field, so it reports the info that is bound at click time.
            this.SetCallback(() => {
                callback.Invoke(this.info);
            });
            this.UpdateButton();

        }

        /// <summary>
        /// Needs SetInfo first. The completion callback runs on both the loaded and the failed
        /// path, so one missing image cannot hold up the grid.
        /// </summary>
        public void Load(System.Action callback) {
            
            this.SetImage(this.info.resource, null, () => {
                callback.Invoke();
            }, () => {
                callback.Invoke();
            });

        }

        public override void OnShowBegin() {
            
            base.OnShowBegin();

            OfflineManager.onModeChanged += this.OnOfflineModeChanged;

        }

        public override void OnHideBegin() {
            
            base.OnHideBegin();
            
            OfflineManager.onModeChanged -= this.OnOfflineModeChanged;
            
        }

        private void OnOfflineModeChanged(bool offlineMode) {
            
            this.UpdateButton();

        }

        public void UpdateButton() {

            // Example: with enabled and requiredOnline both true while offline, state is false.
            // With requiredOnline false, offline mode is ignored.
            var state = this.info.enabled && (!this.info.requiredOnline || !OfflineManager.IsOfflineMode());
            this.SetEnabledState(state);
            if (state == true) {

                this.SetMaterial(null);

            } else {
                
                this.SetMaterial(this.disabledMaterial);
                this.SetStateColor(ColorState.Disabled, Color.white);
                
            }

        }

    }

}
