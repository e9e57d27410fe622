/*
 * Translates raw joystick buttons into input keys according to the active joystick mode, and
 * optionally swaps one input key for another. Both lookups read the serialized lists only once:
 * the first call builds a private dictionary that later calls reuse, so any change to the lists
 * after that call has no effect. GetInputKey groups entries by raw button, keeping their list
 * order, and returns the first entry whose mode covers the requested mode. ExchangeKey passes a
 * key through unchanged unless the exchange table lists it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MW2.Database;
using MW2.Database.Input;
using MW2.Managers.Input;

namespace MW2.Gameplay.Modules.Input
{
    public class JoystickButtonsConverter : DatabaseItem<JoystickButtonsConverter>
    {
        /// <summary>
        /// Platform flags are edited as a bitmask, so one converter can apply to several platforms.
        /// </summary>
        [BitMask(typeof(Platform))]
        public Platform       platform;
        /// <summary>
        /// A raw button may appear more than once with different modes; earlier entries win when
        /// their modes overlap.
        /// </summary>
        public List<ButtonInfo>            buttons = new List<ButtonInfo>();
        public List<HotkeyButtonExchange>  buttonExchanges = new List<HotkeyButtonExchange>();

        [Serializable]
        public class ButtonInfo
        {
            public JoystickButton    rawButton;
            public Manager.InputKey key;
            public JoystickMode      mode = JoystickMode.All;
        }

        [Serializable]
        public class HotkeyButtonExchange
        {
            public Manager.InputKey originKey;
            public Manager.InputKey exchngeKey;
        }

        /// <summary>
        /// Built lazily from buttons on the first GetInputKey call and never rebuilt.
        /// </summary>
        private Dictionary<JoystickButton, List<ModeKeyInfo>> buttonDictionary;

        public Manager.InputKey GetInputKey(JoystickButton joystickButton, JoystickMode mode)
        {
            if (buttonDictionary == null)
            {
                List<ModeKeyInfo> modeKeyInfos;
                buttonDictionary = new Dictionary<JoystickButton, List<ModeKeyInfo>>();

                for (var i = 0; i < buttons.Count; i++)
                {
                    var buttonInfo = buttons[i];

                    var modeKeyInfo = new ModeKeyInfo(buttonInfo.mode, buttonInfo.key);
                    if (!buttonDictionary.TryGetValue(buttonInfo.rawButton, out modeKeyInfos))
                    {
                        modeKeyInfos = new List<ModeKeyInfo>
                        {
                            modeKeyInfo,
                        };
                        buttonDictionary[buttonInfo.rawButton] = modeKeyInfos;
                    }
                    else
                    {
                        // Appending keeps the order of the buttons list, which decides which entry
                        // matches first.
                        modeKeyInfos.Add(modeKeyInfo);
                    }
                }
            }

            List<ModeKeyInfo> modeKeys;
            if (!buttonDictionary.TryGetValue(joystickButton, out modeKeys))
            {
                // Buttons with no entry map to None.
                return Manager.InputKey.None;
            }

            for (var i = 0; i < modeKeys.Count; i++)
            {
                var modeKeyInfo = modeKeys[i];
                // The entry must contain every bit of the requested mode; for example, entry bits
                // 0b011 match a request of 0b001 but not 0b100, and a request of 0 matches the
                // first entry.
                if ((modeKeyInfo.mode & mode) == mode)
                {
                    return modeKeyInfo.key;
                }
            }

            // None is also returned when the button is listed but no entry covers the mode.
            return Manager.InputKey.None;
        }

        private struct ModeKeyInfo
        {
            public readonly JoystickMode       mode;
            public readonly Manager.InputKey key;

            public ModeKeyInfo(JoystickMode mode, Manager.InputKey key)
            {
                this.mode = mode;
                this.key  = key;
            }
        }

        private Dictionary<Manager.InputKey, Manager.InputKey> buttonExchangeDictionary;

        public Manager.InputKey ExchangeKey(Manager.InputKey origInputKey)
        {
            if (buttonExchangeDictionary == null)
            {
                // ToDictionary throws an ArgumentException if two exchanges share the same
                // originKey.
                buttonExchangeDictionary = buttonExchanges.ToDictionary(x => x.originKey, x => x.exchngeKey);
            }
            Manager.InputKey exchangeKey;
            // Keys without an exchange come back as they were passed in.
            return buttonExchangeDictionary.TryGetValue(origInputKey, out exchangeKey) ? exchangeKey : origInputKey;
        }
    }
}
