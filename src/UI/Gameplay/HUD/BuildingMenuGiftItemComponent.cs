/*
 * A menu button that fires only after being held. OnPressDown starts a timer and shows a progress
 * bar. LateUpdate fills the bar over pressTime seconds and invokes the registered callback once it
 * is full. A release before 30% of the fill only sets a cancel flag. LateUpdate then keeps
 * retrying the release until the timer passes 0.3 and the press stops.
 */
namespace MW2.UI.Gameplay.HUD {
    using UIC = UnityEngine.UI.Windows.Components;
    using UI = UnityEngine.UI.Windows;

    public class BuildingMenuGiftItemComponent : BuildingMenuItemComponent {

        public UIC.ProgressComponent progressBar;
        /// <summary>
        /// Seconds needed to fill the bar; pressTimer itself runs from 0 to 1.
        /// </summary>
        public float pressTime = 2f;

        private System.Action onAction;
        private System.Action<UIC.ButtonComponent> onActionButton;
        private bool pressed;
        private float pressTimer;
        private bool pressedCanceled;

        public override void OnDeinit(System.Action callback) {
            
            base.OnDeinit(callback);
            
            this.onAction = null;
            this.onActionButton = null;

        }

        /// <summary>
        /// Setting either callback kind clears the other, so only the latest one fires.
        /// </summary>
        public override UIC.IButtonComponent SetCallback(System.Action callback) {

            this.onAction = callback;
            this.onActionButton = null;
            return this;

        }

        public override UIC.IButtonComponent AddCallback(System.Action<UIC.ButtonComponent> callback) {

            this.onAction = null;
            this.onActionButton = callback;
            return this;

        }

        public void OnPressDown() {

            this.pressed = true;
            this.pressedCanceled = false;
            this.pressTimer = 0f;

            this.progressBar.Show();

        }

        public void LateUpdate() {

            if (this.pressed == true) {

                // With pressTime 2 the timer gains deltaTime/2 each frame and reaches 1 after two
                // seconds.
                this.pressTimer += UnityEngine.Time.deltaTime / this.pressTime;
                this.progressBar.SetValue(this.pressTimer);

                if (this.pressTimer >= 1f) {

                    // Called first so the press ends before the callback runs; the timer is at
                    // least 1 here, so the press really stops.
                    this.OnPressUp();

                    if (this.onAction != null) this.onAction.Invoke();
                    if (this.onActionButton != null) this.onActionButton.Invoke(this);

                }

                if (this.pressedCanceled == true) {

                    this.OnPressUp();

                }

            }

        }

        /// <summary>
        /// A tap released at 10% with pressTime 2 keeps filling until about 0.6 seconds (30%), then
        /// hides the bar.
        /// </summary>
        public void OnPressUp() {

            if (this.pressTimer >= 0.3f) {

                this.pressed = false;
                this.progressBar.Hide();

            } else {

                this.pressedCanceled = true;

            }

        }

    }

}
