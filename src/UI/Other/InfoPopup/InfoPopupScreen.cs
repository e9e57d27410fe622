/*
 * Popup that shows a header, body text with optional format arguments, an image and a single
 * button that hides it. Content is passed in from a database entry or directly as keys. OnInit
 * applies it once to the layout components, so parameters must arrive before OnInit runs. With
 * console keys, the button is the only vertical selector.
 */
namespace MW2.UI.Other.InfoPopup {

    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Plugins.Localization;
    using UnityEngine.UI.Windows.Modules;

    public class InfoPopupScreen : InfoPopupScreenBase {

        private Components.ContentComponent content;
        private UnityEngine.UI.Windows.Components.TextComponent header;
        private UnityEngine.UI.Windows.Components.ButtonComponent button;
        private LocalizationKey keyHeader;
        private LocalizationKey keyText;
        private LocalizationKey keyButton;
        private ResourceAuto keyImage;

        private object[] textParams;
        
        public void OnParametersPass(MW2.Database.InfoPopupSourceInfo info, params object[] textParams) {

            this.textParams = textParams;
            
            this.keyHeader = info.header;
            this.keyText = info.text;
            this.keyButton = info.button;
            this.keyImage = info.image;
            
        }
        
        /// <summary>
        /// Leaves textParams untouched, so the body keeps whatever format arguments were stored
        /// before, null on a fresh window.
        /// </summary>
        public void OnParametersPass(LocalizationKey header, LocalizationKey text, LocalizationKey button, ResourceAuto image) {
            
            this.keyHeader = header;
            this.keyText = text;
            this.keyButton = button;
            this.keyImage = image;
            
        }

        public override void OnInit() {

            base.OnInit();

            this.GetLayoutComponent(out this.content);
            this.GetLayoutComponent(out this.header);
            this.GetLayoutComponent(out this.button);

            // Texts and image are set once here, not on each show; only the body text takes format
            // arguments.
            this.header.SetText(this.keyHeader);
            this.content.image.SetImage(this.keyImage);
            this.content.text.SetText(this.keyText, this.textParams);
            this.button.SetText(this.keyButton);

            this.button.SetCallback(this.OnOk);

        }

        public override void OnShowBegin() {
            
            base.OnShowBegin();
            
            var consoleKeys = this.GetModule<ConsoleKeys>();
            if (consoleKeys != null) {

                consoleKeys.Clear();
                consoleKeys.AddBackButton();
                consoleKeys.AddSelector(this.button, ConsoleKeys.Axis.Vertical);

            }

        }

        private void OnOk() {

            // Hides the popup; the button has no other effect.
            this.Hide();

        }
        
    }

}
