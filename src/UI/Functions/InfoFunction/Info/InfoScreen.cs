namespace MW2.UI.Functions.InfoFunction.Info {

    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Components;
    using UnityEngine.UI.Windows.Plugins.Localization;

    /// <summary>
    /// Function window with a header chosen by the message type, a text and one button. The
    /// button (or back) hides the window and returns from the function (route 0).
    /// </summary>
    public class InfoScreen : Container {

        public LocalizationKey keyError;
        public LocalizationKey keyWarning;
        public LocalizationKey keyInfo;
        public LocalizationKey keyAttention;
        public LocalizationKey keyButton;

        private TextComponent header;
        private TextComponent text;
        private ButtonComponent button;

        private MessageType type;
        private LocalizationKey keyText;
        private object[] textParams;
        private LocalizationKey? buttonText;

        public void OnParametersPass(MessageType type, LocalizationKey text) {

            this.type = type;
            this.keyText = text;
            this.textParams = null;

        }

        /// <summary>
        /// An error whose text is formatted with the given values (e.g. a map id).
        /// </summary>
        public void OnParametersPass(LocalizationKey text, params object[] textParams) {

            this.type = MessageType.ERROR;
            this.keyText = text;
            this.textParams = textParams;

        }

        /// <summary>
        /// May be called before or after the window is shown.
        /// </summary>
        public void SetButtonText(LocalizationKey key) {

            this.buttonText = key;
            if (this.button != null) this.button.SetText(key);

        }

        public override void OnInit() {

            base.OnInit();

            this.GetLayoutComponent(out this.header);
            this.GetLayoutComponent(out this.text, LayoutTag.Content);
            this.GetLayoutComponent(out this.button);

            this.button.SetCallback(this.OnOk);
            this.events.backButtonBehaviour.SetCallback(this.OnOk);

        }

        public override void OnShowBegin() {

            base.OnShowBegin();

            this.header.SetText(this.GetHeaderKey());
            if (this.textParams != null) {
                this.text.SetText(this.keyText, this.textParams);
            } else {
                this.text.SetText(this.keyText);
            }
            this.button.SetText(this.buttonText ?? this.keyButton);

        }

        private LocalizationKey GetHeaderKey() {

            switch (this.type) {

                case MessageType.ERROR: return this.keyError;
                case MessageType.Info: return this.keyInfo;
                case MessageType.Attention: return this.keyAttention;
                default: return this.keyWarning;

            }

        }

        private void OnOk() {

            this.Hide();
            WindowSystem.CallFunction(this, 0);

        }

    }

}
