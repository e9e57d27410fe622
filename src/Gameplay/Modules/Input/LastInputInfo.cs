/*
 * Plain record of one input: player index, raw button, mapped key, press state and direction.
 */
using MW2.Managers.Input;
using UnityEngine;

namespace MW2.Gameplay.Modules.Input
{
    public class LastInputInfo
    {
        public int               playerIndex;
        public JoystickButton    joystickButton;
        public Manager.InputKey inputKey;
        public bool              pressed;
        public Vector2           direction;
    }
}
