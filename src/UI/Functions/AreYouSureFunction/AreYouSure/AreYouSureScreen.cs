/*
 * Three localization keys, passed before the window shows, are applied to the question and button
 * texts each time showing begins. OnYes and OnNo both hide the window before they finish the
 * function.
 */
namespace MW2.UI.Functions.AreYouSureFunction.AreYouSure {

    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Components;
    using UnityEngine.UI.Windows.Plugins.Localization;

    /// <summary>
    /// Function window asking a yes/no question. Yes returns from the function (route 0); no and
    /// the back button close it without returning, so the caller's callback does not run.
    /// </summary>
    public class AreYouSureScreen : Container {

        private TextComponent question;
        private ButtonComponent yesButton;
        private ButtonComponent noButton;

        private LocalizationKey keyQuestion;
        private LocalizationKey keyYes;
        private LocalizationKey keyNo;

        /// <summary>
        /// Must run before the window shows, as OnShowBegin reads these keys.
        /// </summary>
        public void OnParametersPass(LocalizationKey question, LocalizationKey yes, LocalizationKey no) {

            this.keyQuestion = question;
            this.keyYes = yes;
            this.keyNo = no;

        }

        public override void OnInit() {

            base.OnInit();

            this.GetLayoutComponent(out this.question);
            // The yes button is the component tagged OPTION_1 and the no button the one tagged
            // OPTION_2.
            this.GetLayoutComponent(out this.yesButton, LayoutTag.OPTION_1);
            this.GetLayoutComponent(out this.noButton, LayoutTag.OPTION_2);

            this.yesButton.SetCallback(this.OnYes);
            this.noButton.SetCallback(this.OnNo);
            // The back button takes the same path as the no button.
            this.events.backButtonBehaviour.SetCallback(this.OnNo);

        }

        public override void OnShowBegin() {

            base.OnShowBegin();

            this.question.SetText(this.keyQuestion);
            this.yesButton.SetText(this.keyYes);
            this.noButton.SetText(this.keyNo);

        }

        private void OnYes() {

            // The window is hidden before route 0 is called.
            this.Hide();
            WindowSystem.CallFunction(this, 0);

        }

        private void OnNo() {

            this.Hide();
            WindowSystem.RemoveFunction(this);

        }

    }

}
