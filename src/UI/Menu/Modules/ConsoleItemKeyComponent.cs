/*
 * Pairs a joystick input key with a localized caption and an optional callback that takes a
 * direction. SetInfo stores the callback, configures the base key through Setup, sets the caption,
 * then registers OnClick. A click defers the callback to the next frame, and only when the
 * component and any attached button are active; Clear unregisters OnClick.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Localization;
using MW2.Managers.Input;
using MW2.UI.Input;

namespace MW2.UI.Menu.Modules
{

    public class ConsoleItemKeyComponent : JoystickInputKeyComponent
    {

        // Fields...

        public TextComponent caption;

        private Action<NavigationSide> callback;

        // Methods...

        public void SetInfo(InputPlayerIndex playerIndex, Manager.InputKey inputKey, LocalizationKey caption, Action<NavigationSide> callback = default(Action<NavigationSide>))
        {
            // A null callback leaves any previously stored callback in place.
            if (callback != null)
            {
                this.callback = callback;
            }
            this.Setup(playerIndex, inputKey);
            this.SetCaption(caption);
            if (callback != null)
            {
                // Removing before adding keeps OnClick registered once when SetInfo is called
                // repeatedly.
                this.RemoveCallback(OnClick);
                this.AddCallback(OnClick);
            }
        }

        public void SetCaption(LocalizationKey caption)
        {
            if (this.caption != null)
            {
                this.caption.SetText(caption);
            }
        }

        public override void Clear()
        {
            base.Clear();
            this.RemoveCallback(OnClick);
        }

        private void OnClick()
        {
            if (this.isActiveAndEnabled)
            {
                if (this.button == null || this.button.isActiveAndEnabled == true)
                {
                    // The callback runs a frame after the click rather than during it.
                    ME.Coroutines.RunNextFrame(WaitForFrame);
                }
            }
        }

        private void WaitForFrame()
        {
            this.callback(this.GetDirection());
        }

    }

}
