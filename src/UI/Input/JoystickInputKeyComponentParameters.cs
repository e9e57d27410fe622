/*
 * Carries optional overrides for a joystick key component's input key and button, each tagged with
 * a flag. Setup copies onto the component only the values whose flag IsChanged reports as set.
 */
namespace MW2.UI.Input {

    public class JoystickInputKeyComponentParameters : UnityEngine.UI.Windows.Components.WindowComponentParametersBase {

        [UnityEngine.HeaderAttribute("Joystick key: Base")]
        [UnityEngine.UI.Windows.Components.ParamFlag(1)]
        public MW2.Managers.Input.Manager.InputKey inputKey;
        
        [UnityEngine.UI.Windows.Components.ParamFlag(2)]
        public UnityEngine.UI.Button button;

        public void Setup(JoystickInputKeyComponent component) {

            // The number passed to IsChanged matches the ParamFlag on the field it guards.
            if (this.IsChanged(1L) == true) {

                component.inputKey = this.inputKey;
                
            }

            if (this.IsChanged(2L) == true) {

                component.button = this.button;
                
            }

        }
        
    }

}
