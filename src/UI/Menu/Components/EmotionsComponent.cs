/*
 * A list of emotion buttons built from a hero's emotions, which can also act as a closeable popup.
 * OnShowBegin builds the list. If that happened before any hero with emotions was set, the next
 * SetInfo builds it instead. Each item reports its index to the callback from SetCallbacks. When
 * an onClose action exists at build time, the background is shown and a pointer-up outside the
 * picker's CanvasGroup closes it. SetLocalPLayerIndex must come before the build for the items to
 * bind hotkeys.
 */
using UnityEngine;
using System.Linq;

using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Types;
using UnityEngine.UI.Windows.Components;

using UnityEngine.UI;

namespace MW2.UI.Menu.Components {
    public class EmotionsComponent : UnityEngine.UI.Windows.Components.ListComponent, IHeroInfoSet {

        public CanvasGroup canvasGroup;
        public GridLayoutGroup gridLayoutGroup;

        private System.Action<int> callback;
        private System.Action onClose;

        public Graphic background;
        private bool closeable;
        private bool opened;
        private MW2.Database.HeroInfo heroInfo;
        private bool disabled;
        /// <summary>
        /// Set when UpdateInfo found no hero or no emotions, so that the next accepted SetInfo
        /// builds the list right away.
        /// </summary>
        private bool waitForInfo;
        private int localPLayerIndex = -1;
        #region Overrides

        public override void OnShowBegin() {
            
            base.OnShowBegin();

            this.gridLayoutGroup.childAlignment = TextAnchor.MiddleLeft;
            
            this.UpdateInfo();
            // Set a frame later, so the pointer-up that opened a closeable picker does not also
            // close it.
            ME.Coroutines.RunNextFrame(() => { this.opened = true; });

            UnityEngine.UI.Windows.WindowSystemInput.onPointerUp.AddListener(this.OnPointerUp);

        }

        public override void OnHideBegin() {

            base.OnHideBegin();

            this.gridLayoutGroup.childAlignment = TextAnchor.MiddleRight;
            this.opened = false;
            UnityEngine.UI.Windows.WindowSystemInput.onPointerUp.RemoveListener(this.OnPointerUp);

        }

        #endregion

        private void OnPointerUp(int id) {

            // Pointer-ups are ignored unless the list was built with an onClose and at least one
            // frame has passed since the show.
            if (this.closeable == false || this.opened == false) return;

            var data = (UnityEngine.EventSystems.EventSystem.current.currentInputModule as UnityEngine.UI.Windows.WindowSystemInputModule).GetCurrentRaycast(id);
            var clickedObject = data.gameObject;
            // A click counts as outside when nothing was hit, or when no CanvasGroup above the hit
            // object is this picker's canvasGroup.
            if (clickedObject == null ||
                clickedObject.GetComponentsInParent<CanvasGroup>().Contains(this.canvasGroup) == false) {

                this.InvokeClose();

            }

        }

        public void InvokeClose() {
            
            if (this.onClose == null) return;

            this.onClose();

        }

        public void SetInfo(MW2.Database.HeroInfo heroInfo) {

            // The one-argument overload always shows the emotions as disabled.
            this.SetInfo(heroInfo, disabled: true);

        }

        public void SetInfo(MW2.Database.HeroInfo heroInfo, bool disabled) {

            // A hero without emotions is ignored, and the previous hero and disabled flag stay in
            // place.
            if (heroInfo.emotions == null) return;

            this.heroInfo = heroInfo;
            this.disabled = disabled;

            if (this.waitForInfo == true) {
                
                this.UpdateInfo();
                
            }

        }

        private void UpdateInfo() {
            
            if (this.heroInfo == null || this.heroInfo.emotions == null) {

                this.waitForInfo = true;
                return;

            }

            this.closeable = false;
            this.background.enabled = false;
            // Each item's callback reports its own index, so tapping the third emotion calls
            // callback(2). Passing true makes each item wait for its own OnShowBegin to load its
            // view; Show is then called on the item.
            this.SetItems<EmotionComponent>(this.heroInfo.emotions.Length, (item, index) => {

                item.SetInfo(this.heroInfo.emotions[index], this.disabled, () => {

                    if (this.callback != null) this.callback(index);

                }, true);
                
                item.InitIndices(index, localPLayerIndex);
                item.Show();

            });

            // Closeable mode depends on onClose being set already, so SetCallbacks must run before
            // the list is built. opened is reset here; the next-frame step in OnShowBegin sets it
            // again.
            if (this.onClose != null) {

                this.background.enabled = true;
                this.closeable = true;
                this.opened = false;

            }
        }

        public void SetCallbacks(System.Action<int> callback, System.Action onClose = null) {

            this.callback = callback;
            this.onClose = onClose;

        }

        public void SetLocalPLayerIndex(int localPlayerIndex)
        {
            localPLayerIndex = localPlayerIndex;
        }
        
    }

}
