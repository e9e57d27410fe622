/*
 * Maps input keys, joystick buttons, keyboard keys and custom string keys to icons and localized
 * text for each joystick mode. Each lookup scans the items for the first entry whose key matches
 * and whose mode mask covers the requested mode.
 */
using System;
using MW2.Gameplay.Modules.Input;
using MW2.Managers.Input;
using UnityEngine;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.Database.Input {

    public class InputIconInfo : InputPlatformInfo<InputIconInfo> {

        [Serializable]
        public class Item {

            public Manager.InputKey inputKey;
            public JoystickButton joystickButton;
            public InputConfig.KeyboardItem.KeyCodeWrapper keyboardKey;
            public string customKey;

            public LocalizationKey keyText;

            public UnityEngine.UI.Windows.ResourceAuto iconResource;
            public Sprite icon => this.iconResource.GetDirectRef<Sprite>();
            /// <summary>
            /// Defaults to All; an entry matches a request only when its mask holds every bit of
            /// the requested mode.
            /// </summary>
            [BitMask(typeof(JoystickMode))]
            public JoystickMode joystickMode = JoystickMode.All;

        }

        public Item[] items;

        public LocalizationKey GetLocalizationKey(string customKey, JoystickMode joystickMode = JoystickMode.Mode1) {

            // Mode test example: mask 3 against request 1 gives 3 & 1 = 1, a match, while mask 2
            // gives 0, no match. Earlier items win over later duplicates.
            var item = Array.Find(this.items, (x) => x.customKey == customKey && (x.joystickMode & joystickMode) == joystickMode);
            // When nothing is found this returns a default LocalizationKey rather than null.
            if (item == null) return default(LocalizationKey);
            return item.keyText;

        }

        public Sprite GetIcon(string customKey, JoystickMode joystickMode = JoystickMode.Mode1) {

            // Custom keys compare by string equality, so case matters; no match returns null.
            var item = Array.Find(this.items, (x) => x.customKey == customKey && (x.joystickMode & joystickMode) == joystickMode);
            if (item == null) return null;
            return item.icon;

        }

        public Sprite GetIcon(Manager.InputKey inputKey, JoystickMode joystickMode = JoystickMode.Mode1) {

            var item = Array.Find(this.items, (x) => x.inputKey == inputKey && (x.joystickMode & joystickMode) == joystickMode);
            if (item == null) return null;
            return item.icon;

        }

        public Sprite GetIcon(KeyCode keyCode, JoystickMode joystickMode = JoystickMode.Mode1) {

            // Compares against the key stored in each item's keyboard wrapper.
            var item = Array.Find(this.items, (x) => x.keyboardKey.key == keyCode && (x.joystickMode & joystickMode) == joystickMode);
            if (item == null) return null;
            return item.icon;

        }

        public Sprite GetIcon(JoystickButton joystickButton, JoystickMode joystickMode = JoystickMode.Mode1) {

            var item = Array.Find(this.items, (x) => x.joystickButton == joystickButton && (x.joystickMode & joystickMode) == joystickMode);
            if (item == null) return null;
            return item.icon;

        }

    }

}
