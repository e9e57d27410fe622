/*
 * Holds override values for an InputHotKeyComponent, each field tagged with its own flag bit.
 * Setup is called from the component's Setup and copies a field onto the component only when
 * IsChanged reports that field's bit. Unflagged fields keep the component's own values.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using MW2.Database.Input;
using MW2.Gameplay.Modules.Input;

namespace MW2.UI.Input {
    
    public class InputHotKeyComponentParameters : WindowComponentParametersBase {

        [Header("Hot key: Base")]
        [ParamFlag(1 << 0)]
        public Mode mode;
        [ParamFlag(1 << 1)]
        public Mode modeStandalone;
        [ParamFlag(1 << 2)]
        public Action action;
        [ParamFlag(1 << 3)]
        public JoystickButton joystickButton;
        [ParamFlag(1 << 4)]
        public Button button;

        public void Setup(InputHotKeyComponent component) {

            // Each bit tested here must match the ParamFlag on the field it copies.
            if (this.IsChanged(1 << 0) == true) component.mode = this.mode;
            if (this.IsChanged(1 << 1) == true) component.modeStandalone = this.modeStandalone;
            if (this.IsChanged(1 << 2) == true) component.action = this.action;
            if (this.IsChanged(1 << 3) == true) component.joystickButton = this.joystickButton;
            if (this.IsChanged(1 << 4) == true) component.button = this.button;

        }
        
    }

}
