/*
 * Shows one string from a list and steps through it with left/right arrow buttons or horizontal
 * navigation, reporting each new index to a callback. Clicks and navigation all pass through
 * MoveTo_INTERNAL, which wraps or clamps the index, updates the text and buttons, and fires the
 * callback. An internal interactable flag, set by SetEnabled/SetDisabled, gates every move. Call
 * SetItems before any move, Select or navigation.
 */
using System;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.Menu.Settings.Components {

    public class VariantsComponent : WindowComponentNavigation, IInteractableComponent, IHoverableComponent {

        /// <summary>
        /// When true, stepping past either end wraps to the other end; when false, the index clamps
        /// at the nearest end.
        /// </summary>
        public bool repeatAfterBorder;
        public TextComponent text;
        public ButtonComponent left;
        public ButtonComponent right;

        private Action<int> callback;
        private string[] items;
        /// <summary>
        /// Starts at -1 so no item counts as selected until Select or a move sets it.
        /// </summary>
        private int currentIndex = -1;

        /// <summary>
        /// Checked by MoveTo_INTERNAL; SetEnabled and SetDisabled keep it in step with the arrow
        /// buttons.
        /// </summary>
        private bool interactable = true;
        [SerializeField] private bool hoverOnAnyButtonState;
        [SerializeField] private bool hoverCursorDefaultOnInactive;

        public override void OnInit() {

            base.OnInit();

            // Button clicks take the same stepping path as keyboard navigation.
            this.left.SetCallback(() => { this.MoveLeft(); });
            this.right.SetCallback(() => { this.MoveRight(); });

        }

        public override Boolean IsNavigationControlSide(NavigationSide side) {
            
            // Only the horizontal sides are reported as handled, which lets OnNavigateLeft/Right
            // turn them into value changes.
            if (side == NavigationSide.Left || side == NavigationSide.Right) return true;

            return false;

        }

        public override void OnNavigateLeft() {
            
            base.OnNavigateLeft();

            this.MoveLeft();

        }

        public override void OnNavigateRight() {
            
            base.OnNavigateRight();

            this.MoveRight();
            
        }

        public void SetCallback(Action<int> callback) {
            
            this.callback = callback;
            
        }

        /// <summary>
        /// Only stores the array: the display and currentIndex stay as they were until the next
        /// Select or move.
        /// </summary>
        public void SetItems(String[] items) {
            
            this.items = items;
            
        }

        public void MoveLeft() {

            // The field is changed first, then passed by ref so MoveTo_INTERNAL writes the wrapped
            // or clamped value back into it.
            --this.currentIndex;
            
            this.MoveTo_INTERNAL(ref this.currentIndex);
            
        }

        public void MoveRight() {

            ++this.currentIndex;
            
            this.MoveTo_INTERNAL(ref this.currentIndex);

        }

        public void Select(Int32 index) {
            
            this.currentIndex = index;

            this.MoveTo_INTERNAL(ref this.currentIndex);
            
        }

        /// <summary>
        /// Normalises index in place. With 3 items and index 3, repeat gives 0 and no repeat gives
        /// 2. With index -1, repeat gives 2 and no repeat gives 0.
        /// </summary>
        private void MoveTo_INTERNAL(ref Int32 index) {

            // A disabled component returns before the sound, display update and callback.
            if (this.interactable == false) return;
            
            this.sfxOnClick.Play();
            
            if (index < 0) {

                if (this.repeatAfterBorder == true) {
                    index = (this.items.Length - 1);
                } else {
                    index = 0;
                }

            }
            
            if (index >= this.items.Length) {

                if (this.repeatAfterBorder == true) {
                    index = 0;
                } else {
                    index = (this.items.Length - 1);   
                }

            }
            
            // Reached only for an empty array. Without repeat, -1 becomes 0 and then -1. With
            // repeat it stays -1.
            if (index < 0 || index >= this.items.Length) {
                
                this.text.SetText(String.Empty);
                this.right.SetEnabledState(false);
                this.left.SetEnabledState(false);
                
            } else {
                
                this.text.SetText(this.items[index]);
                this.right.SetEnabledState(true);
                this.left.SetEnabledState(true);
                
            }

            // The callback gets the normalised index, which is -1 for an empty list.
            if (this.callback != null) this.callback(index);
            
        }

        public virtual UnityEngine.UI.Selectable GetSelectable() {

            return null;

        }

        public Boolean IsInteractableAndHasEvents() {

            var result = true;
            // Returns the same value as IsInteractable.
            return this.IsInteractable() == result;

        }

        public Boolean IsHoverCursorDefaultOnInactive() {

            var state = true;
            // True only when the component is not interactable and the serialized flag asks for
            // the default cursor.
            return (this.IsInteractable() == false && this.hoverCursorDefaultOnInactive == state);

        }
        
        public void Select() {

            var selectable = this.GetSelectable();
            if (selectable != null) selectable.Select();

        }
        
        public virtual IInteractableComponent SetEnabledState(Boolean state) {
            
            // Routes to the virtual SetEnabled/SetDisabled so overrides apply here too.
            if (state == true) this.SetEnabled();
            else this.SetDisabled();

            return this;

        }

        public virtual IInteractableComponent SetDisabled() {

            var selectable = this.GetSelectable();
            // OnInteractableChanged fires only when the selectable actually changes state, not on
            // repeated calls.
            if (selectable != null && selectable.interactable == true) {

                selectable.interactable = false;
                this.OnInteractableChanged();
                
            }
            this.interactable = false;
            
            // The arrow buttons are disabled along with the component.
            this.left.SetDisabled();
            this.right.SetDisabled();
            
            return this;

        }

        public virtual IInteractableComponent SetEnabled() {

            var selectable = this.GetSelectable();
            if (selectable != null && selectable.interactable == false) {

                selectable.interactable = true;
                this.OnInteractableChanged();
                
            }
            this.interactable = true;

            this.left.SetEnabled();
            this.right.SetEnabled();
                
            return this;

        }

        public IInteractableComponent SetHoverOnAnyButtonState(Boolean state) {

            this.hoverOnAnyButtonState = state;
            return this;

        }

        protected override Boolean ValidateHoverPointer() {

            // Unless hoverOnAnyButtonState is set, a non-interactable component rejects hover
            // before the base check runs.
            if (this.hoverOnAnyButtonState == false && this.IsInteractable() == false) return false;

            return base.ValidateHoverPointer();

        }

        public Boolean IsInteractable() {

            var selectable = this.GetSelectable();
            // False whenever GetSelectable returns null, as it does in this class.
            return selectable != null && selectable.IsInteractable();

        }

        public virtual void OnInteractableChanged() {}

    }

}
