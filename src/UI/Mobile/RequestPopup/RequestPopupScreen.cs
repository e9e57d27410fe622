/*
 * Modal popup that shows a localized message with an optional header and up to two buttons, then
 * reports the outcome through one callback. Parameters are passed before showing; OnShowBegin
 * applies them through UpdateAll, and OnShowEnd points console navigation at the default button.
 * Pressing a button sets closeByEvent, hides the window and reports that button. Any other hide is
 * reported as Buttons.None from OnHideBegin.
 */
using MW2.Managers;
using UnityEngine.UI.Windows.Components;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Modules;
using UnityEngine.UI.Windows.Plugins.Flow;
using UnityEngine.UI.Windows.Plugins.Localization;
using ButtonComponent = UnityEngine.UI.Windows.Components.ButtonComponent;

namespace MW2.UI.Mobile.RequestPopup
{
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Components;
    using UnityEngine.UI.Windows.Plugins.Flow;
    using UnityEngine.UI.Windows.Plugins.Localization;


    public class RequestPopupScreen : RequestPopupScreenBase
    {
        /// <summary>
        /// Bit flags, so showing both buttons is Button1 | Button2, which is 3.
        /// </summary>
        public enum Buttons : byte
        {
            None = 0,
            Button1 = 1 << 0,
            Button2 = 1 << 1,
        }

        private WindowLayoutElement button1Container;
        private WindowLayoutElement button2Container;

        private UnityEngine.UI.Windows.Components.ButtonComponent button1;
        private UnityEngine.UI.Windows.Components.ButtonComponent button2;
        private UnityEngine.UI.Windows.Components.ButtonComponent header;
        private UnityEngine.UI.Windows.Components.TextComponent content;

        private Buttons buttons;
        private LocalizationKey keyHeader;
        private LocalizationKey keyContent;
        private LocalizationKey keyButton1;
        private LocalizationKey keyButton2;

        private System.Action<Buttons> callback;
        /// <summary>
        /// Set by the button handlers before hiding so OnHideBegin does not also report None; reset
        /// on each show.
        /// </summary>
        private bool closeByEvent = false;

        /// <summary>
        /// Each overload sets only the keys it takes; the other fields keep whatever values they
        /// already hold.
        /// </summary>
        public void OnParametersPass(Buttons buttons, LocalizationKey keyContent, System.Action<Buttons> callback)
        {
            this.buttons = buttons;
            this.keyContent = keyContent;
            this.callback = callback;
        }

        public void OnParametersPass(Buttons buttons, LocalizationKey keyContent, LocalizationKey keyButton1, System.Action<Buttons> callback)
        {
            this.buttons = buttons;
            this.keyContent = keyContent;
            this.keyButton1 = keyButton1;
            this.callback = callback;
        }

        public void OnParametersPass(Buttons buttons, LocalizationKey keyContent, LocalizationKey keyButton1, LocalizationKey keyButton2, System.Action<Buttons> callback)
        {
            this.buttons = buttons;
            this.keyContent = keyContent;
            this.keyButton1 = keyButton1;
            this.keyButton2 = keyButton2;
            this.callback = callback;
        }

        public void OnParametersPass(Buttons buttons, LocalizationKey keyHeader, LocalizationKey keyContent, LocalizationKey keyButton1, LocalizationKey keyButton2, System.Action<Buttons> callback)
        {
            this.buttons = buttons;
            this.keyHeader = keyHeader;
            this.keyContent = keyContent;
            this.keyButton1 = keyButton1;
            this.keyButton2 = keyButton2;
            this.callback = callback;
        }

        /// <summary>
        /// Always builds a single-button popup with header, content and button caption.
        /// </summary>
        public void SetParameters(LocalizationKey keyHeader, LocalizationKey keyContent, LocalizationKey keyButton, System.Action<Buttons> callback)
        {
            this.buttons = Buttons.Button1;
            this.keyHeader = keyHeader;
            this.keyContent = keyContent;
            this.keyButton1 = keyButton;
            this.callback = callback;
        }

        public override void OnInit()
        {
            base.OnInit();

            this.GetLayoutComponent(out this.content, WindowLayoutLayer.NORMAL);

            this.GetLayoutComponent(out button1, WindowLayoutLayer.BUTTON_1);
            this.GetLayoutComponent(out button2, WindowLayoutLayer.BUTTON_2);
            this.GetLayoutComponent(out this.header, WindowLayoutLayer.TITLE);
            // Clicking the header runs the window's back behaviour.
            this.header.SetCallback(this.events.backButtonBehaviour.Call);
            
            this.button1Container = this.GetLayoutContainer(WindowLayoutLayer.BUTTON_1);
            this.button2Container = this.GetLayoutContainer(WindowLayoutLayer.BUTTON_2);
            // Both button containers start hidden; UpdateAll shows only those whose flag is set.
            this.button1Container.showOnStart = false;
            this.button2Container.showOnStart = false;

            this.button1.SetCallback(this.DoButton1);
            this.button2.SetCallback(this.DoButton2);
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();
            
            this.closeByEvent = false;
            this.UpdateAll();
        }

        public override void OnShowEnd()
        {
            base.OnShowEnd();

            var consoleKeys = this.GetModule<ConsoleKeys>();
            if (consoleKeys != null)
            {
                // Clears the existing console bindings, then, when input is present, registers a
                // horizontal selector that starts at the default button.
                consoleKeys.Clear(true);

                consoleKeys.AddAction(null);

                consoleKeys.RegisterInput(() =>
                {
                    consoleKeys.AddSelector(this.GetNavigationDefault(), ConsoleKeys.Axis.Horizontal);
                });

                consoleKeys.RegisterNoInput(() =>
                {
                });

                consoleKeys.ChangeInput();
            }

        }

        public IWindowNavigation GetNavigationDefault()
        {
            // Button2 is preferred: flags 3 start on button2, flags 1 on button1, and None on the
            // header.
            if ((this.buttons & Buttons.Button2) != 0)
            {
                return this.button2;
            }

            if ((this.buttons & Buttons.Button1) != 0)
            {
                return this.button1;
            }

            return this.header;
        }

        public void UpdateAll()
        {
            this.button1Container.ShowHide((this.buttons & Buttons.Button1) != 0);
            this.button2Container.ShowHide((this.buttons & Buttons.Button2) != 0);

            // A key whose IsNone is true leaves the prefab's current text untouched.
            if (this.keyHeader.IsNone() == false) this.header.SetText(this.keyHeader);
            if (this.keyContent.IsNone() == false) this.content.SetText(this.keyContent);
            if (this.keyButton1.IsNone() == false) this.button1.SetText(this.keyButton1);
            if (this.keyButton2.IsNone() == false) this.button2.SetText(this.keyButton2);
        }

        public override void OnHideBegin()
        {
            base.OnHideBegin();

            // A hide that did not come from a button press is reported as None.
            if (this.closeByEvent == false)
            {
                this.DoClose();
            }
        }

        public void DoClose()
        {
            // Skips the callback when the window is no longer visible.
            if (this.IsVisible() == false) return;

            if (this.callback != null)
            {
                this.callback(Buttons.None);
            }
        }

        public void DoButton1()
        {
            // Ignores presses once the popup is no longer visible.
            if (this.IsVisible() == false) return;

            // Must be set before Hide so OnHideBegin skips its None report; the callback then runs
            // after the hide has started.
            this.closeByEvent = true;
            this.Hide();
            
            if (this.callback != null)
            {
                this.callback(Buttons.Button1);
            }
        }

        public void DoButton2()
        {
            if (this.IsVisible() == false) return;

            this.closeByEvent = true;
            this.Hide();
            
            if (this.callback != null)
            {
                this.callback(Buttons.Button2);
            }
        }

    }

}
