namespace MW2.UI.Functions.RateUs.RateUs {

    using UnityEngine;
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Components;

    /// <summary>
    /// Function window asking the player to rate the game. Rate opens the store page; either
    /// button closes the window and returns from the function (route 0 rate, 1 later), so the
    /// caller goes on in both cases.
    /// </summary>
    public class RateUsScreen : Container {

        /// <summary>
        /// Store page opened by the rate button; nothing is opened when empty.
        /// </summary>
        public string storeUrl;

        private ButtonComponent rateButton;
        private ButtonComponent laterButton;

        public override void OnInit() {

            base.OnInit();

            this.GetLayoutComponent(out this.rateButton, LayoutTag.OPTION_1);
            this.GetLayoutComponent(out this.laterButton, LayoutTag.OPTION_2);

            this.rateButton.SetCallback(this.OnRate);
            this.laterButton.SetCallback(this.OnLater);
            this.events.backButtonBehaviour.SetCallback(this.OnLater);

        }

        private void OnRate() {

            if (string.IsNullOrEmpty(this.storeUrl) == false) Application.OpenURL(this.storeUrl);
            this.Return(0);

        }

        private void OnLater() {

            this.Return(1);

        }

        private void Return(int index) {

            this.Hide();
            WindowSystem.CallFunction(this, index);

        }

    }

}
