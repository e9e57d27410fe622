/*
 * Holds one serialized input mapping: platform and joystick-mode masks, a list of joystick buttons
 * to ignore, and two lists that bind an input key or an action, within a mode, to one or two
 * joystick buttons or keyboard keys. The lookup methods scan those lists with FirstOrDefault, so
 * the first matching entry wins and later duplicates are never reached. When nothing matches, they
 * return false or Mode.None and leave the ref argument unchanged. Which of an entry's two bindings
 * is returned depends on that entry's own mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using MW2.Database.Input;
using MW2.Managers.Input;

using Action = MW2.Database.Input.Action;

namespace MW2.Gameplay.Modules.Input
{
    public class InputConfig : MW2.Database.DatabaseItem<InputConfig>
    {
        [BitMask(typeof(Platform))]
        public Platform platforms = (Platform) (-1);

        public JoystickButton[] ignoreJoystickKeys;

        [BitMask(typeof(JoystickInputModule.JoystickMode))]
        public JoystickInputModule.JoystickMode joystickModes = (JoystickInputModule.JoystickMode) 0xFF;

        public List<JoystickItem> joystickItems = new List<JoystickItem>();

        public List<KeyboardItem> keyboardsItems = new List<KeyboardItem>();

        /// <summary>
        /// Common fields of one binding: the mode the entry belongs to, the activation mode in
        /// which it is considered, and the action or input key it maps to.
        /// </summary>
        [Serializable]
        public abstract class KeyItem
        {
            public Mode mode;
            public Mode activationMode;
            public Action action;
            public Manager.InputKey inputKey;
        }

        [Serializable]
        public class JoystickItem : KeyItem
        {
            public JoystickButton button1;
            public JoystickButton button2;
        }

        [Serializable]
        public class KeyboardItem : KeyItem
        {
            public KeyCodeWrapper key1;
            public KeyCodeWrapper key2;

            [Serializable]
            public class KeyCodeWrapper
            {
                public KeyCode key;
            }
        }

        public bool GetJoystickButton(Manager.InputKey inputKey, ref JoystickButton joystickButton)
        {
            var joystickItem = joystickItems.FirstOrDefault(x => x.inputKey == inputKey);
            if (joystickItem == null) return false;
            // Entries in Mode.None or Mode.Default yield button1; any other mode yields button2.
            joystickButton = joystickItem.mode == Mode.None || joystickItem.mode == Mode.Default ? joystickItem.button1 : joystickItem.button2;
            return true;
        }

        public bool GetKeyboardButton(Manager.InputKey inputKey, ref KeyCode key)
        {
            var joystickItem = keyboardsItems.FirstOrDefault(x => x.inputKey == inputKey);
            if (joystickItem == null) return false;
            // Here only Mode.None selects key1; Default and every other mode select key2, unlike
            // the joystick lookup above.
            key = joystickItem.mode == Mode.None ? joystickItem.key1.key : joystickItem.key2.key;
            return true;
        }

        public Mode FindFirstModeForAction(Action action)
        {
            // Only joystick entries are searched; keyboard entries never affect the result.
            var joystickItem = joystickItems.FirstOrDefault(x => x.action == action);
            if (joystickItem == null) return Mode.None;
            return joystickItem.mode;
        }

        public bool GetJoystickButton(Action action, Mode mode, ref JoystickButton joystickButton)
        {
            // Both action and mode must match, so the same action can be bound differently per
            // mode.
            var joystickItem = joystickItems.FirstOrDefault(x => x.action == action && x.mode == mode);
            if (joystickItem == null) return false;
            joystickButton = joystickItem.mode == Mode.None || joystickItem.mode == Mode.Default ? joystickItem.button1 : joystickItem.button2;
            return true;
        }

        public bool GetKeyboardButton(Action action, ref KeyCode key)
        {
            var joystickItem = keyboardsItems.FirstOrDefault(x => x.action == action);
            if (joystickItem == null) return false;
            key = joystickItem.mode == Mode.None ? joystickItem.key1.key : joystickItem.key2.key;
            return true;
        }
    }
}
