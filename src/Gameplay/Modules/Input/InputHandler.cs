/*
 * Turns one Rewired player's button events, and for player 0 polled keyboard keys, into mode
 * changes and fired actions, using handlers built from that player's InputConfig. Each config
 * entry becomes a KeyHandler that counts how many of its one or two bindings are currently
 * matched. A count of one sets the entry's mode, or its action if it has no mode; a count of two,
 * or a double press of a repeated button, sets the action. EventDataDelegate and UpdateKeyboard
 * pick the handlers whose activation mode matches and whose count equals the shared matched count,
 * update them, and keep the highest resulting count. Both then call ApplyChanges, which raises
 * Manager events for pending changes and forwards them to the battle root.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Rewired;

using UnityEngine;


using MW2.Managers.Input;

namespace MW2.Gameplay.Modules.Input
{
    using Database.Input;

    public class InputHandler
    {
        /// <summary>
        /// Cleared and refilled on every UpdateKeyboard call instead of being allocated anew.
        /// </summary>
        private readonly List<KeyboardHandler> keyboardHandlerCache = new List<KeyboardHandler>();

        /// <summary>
        /// Rebuilt from the config by ReinitConfigs, which discards the old handlers and their
        /// counts.
        /// </summary>
        private List<KeyboardHandler> keyboardHandlers;

        private List<JoystickKeyHandler> joystickKeyHandlers;

        public InputConfig inputConfig { get; private set; }

        /// <summary>
        /// Number of matched buttons in the combination
        /// </summary>
        public int keyboardMatchedCombinationsCount { get; private set; }

        /// <summary>
        /// Number of matched buttons in the combination
        /// </summary>
        public int joystickMatchedCombinationsCount { get; private set; }

        /// <summary>
        /// Pending-change flags: SetMode and SetAction set them, and ApplyChanges clears them after
        /// raising the matching event.
        /// </summary>
        private bool isModeChanged;

        private bool isActionChanged;

        private Mode activeMode;

        private Action activeAction;

        private InputSource _lastInputSource;

        public InputSource lastInputSource
        {
            get { return _lastInputSource; }
            private set
            {
                _lastInputSource = value;
                // Each assignment also pushes the new source to JoystickInputModule for this
                // player's id.
                JoystickInputModule.SetLastInputSource(player.id, value, null, true);
            }
        }

        public readonly Rewired.Player player;

        private readonly JoystickInputModule joystickInputModule;

        private Mode _activationMode;

        /// <summary>
        /// Setting this resets activeMode and every matched count, so partial combinations from the
        /// previous activation mode do not carry over.
        /// </summary>
        public Mode activationMode
        {
            get
            {
                return _activationMode;
            }
            set
            {
                _activationMode = value;
                activeMode = value;
                joystickMatchedCombinationsCount = keyboardMatchedCombinationsCount = 0;
                foreach (var handler in keyboardHandlers)
                    handler.matchedCombinationsCount = 0;
                foreach (var handler in joystickKeyHandlers)
                    handler.matchedCombinationsCount = 0;
            }
        }

        /// <summary>
        /// A handler takes part only while the InputHandler's activationMode equals its own
        /// activationMode.
        /// </summary>
        private abstract class KeyHandler
        {
            public Mode mode { get; private set; }

            public Action action { get; private set; }

            public InputHandler inputHandler { get; private set; }

            public Mode activationMode { get; private set; }

            private int _matchedCombinationsCount = 0;

            public int matchedCombinationsCount
            {
                get
                {
                    return _matchedCombinationsCount;
                }
                set
                {
                    // Clamped at zero, so extra release events cannot drive the count negative.
                    _matchedCombinationsCount = Mathf.Max(0, value);
                }
            }

            public KeyHandler(InputHandler inputHandler, InputConfig.KeyItem keyItem)
            {
                this.inputHandler = inputHandler;
                action = keyItem.action;
                mode = keyItem.mode;
                activationMode = keyItem.activationMode;
            }

            protected void CheckButtonsCombination()
            {
                // Example: with buttons A then B, mode X and action Y, pressing A gives count 1
                // and sets mode X, and pressing B gives count 2 and fires Y. With no mode, count 1
                // fires the action directly. Count 0 triggers nothing.
                switch (matchedCombinationsCount)
                {
                    case 1:
                        if (mode != Mode.None)
                            SetMode();
                        else if (action != Action.None)
                            SetAction();
                        break;
                    case 2:
                        SetAction();
                        break;
                }
            }

            protected void SetMode()
            {
                if (mode != Mode.None)
                {
                    inputHandler.SetMode(mode, myInputSource);
                }
            }

            protected void SetAction()
            {
                if (action != Action.None)
                {
                    inputHandler.SetAction(action, myInputSource);
                }
            }

            public abstract InputSource myInputSource { get; }
        }

        private class KeyboardHandler : KeyHandler
        {
            public KeyCode key1 { get; private set; }

            public KeyCode key2 { get; private set; }

            public override InputSource myInputSource { get { return InputSource.KeyboardAndMouse; } }

            public KeyboardHandler(InputHandler inputHandler, InputConfig.KeyboardItem keyboardItem) : base(inputHandler, keyboardItem)
            {
                key1 = keyboardItem.key1.key;
                key2 = keyboardItem.key2.key;
            }

            /// <summary>
            /// GetKey is true while the key is held, so the count stays up while held and falls back
            /// to zero on release. CheckButtonsCombination runs only when the count
            /// changes, so the fall back to zero triggers nothing.
            /// </summary>
            public void Update()
            {
                int matchedCount = 0;
                // A slot holding KeyCode.None is never counted, so a single-key binding peaks at
                // 1. The keys are counted in any order, so holding key2 alone also gives 1.
                if (key1 != KeyCode.None && UnityEngine.Input.GetKey(key1))
                {
                    matchedCount++;
                }
                if (key2 != KeyCode.None && UnityEngine.Input.GetKey(key2))
                {
                    matchedCount++;
                }
                if (matchedCount != matchedCombinationsCount)
                {
                    matchedCombinationsCount = matchedCount;
                    CheckButtonsCombination();
                }
            }
        }

        private class JoystickKeyHandler : KeyHandler
        {
            public override InputSource myInputSource { get { return InputSource.Joystick; } }

            public readonly JoystickButton[] buttons = new JoystickButton[2];

            /// <summary>
            /// True when both slots hold the same non-None button; such bindings fire only through
            /// a double press.
            /// </summary>
            public bool isDoubleClick { get { return buttons[0] == buttons[1] && buttons[0] != JoystickButton.None; } }


            public JoystickKeyHandler(InputHandler inputHandler, InputConfig.JoystickItem joystickItem) : base(inputHandler, joystickItem)
            {
                buttons[0] = joystickItem.button1;
                buttons[1] = joystickItem.button2;
            }

            public void HandleKeyAction(InputActionEventType inputActionEventType, JoystickButton joystickButton)
            {
                switch (inputActionEventType)
                {
                    case InputActionEventType.ButtonJustReleased:
                        // Decrements whichever button was released; the setter stops the count at
                        // zero.
                        matchedCombinationsCount--;
                        break;
                    case InputActionEventType.ButtonJustPressed:
                        // The count is capped at 1, so after a full match the next press is
                        // compared against buttons[1]. Pressing the second button again re-fires
                        // the action.
                        if (matchedCombinationsCount >= buttons.Length)
                            matchedCombinationsCount = buttons.Length - 1;
                        // The expected button is buttons[count], so the first button must be
                        // pressed before the second. Repeated-button bindings never advance here.
                        if (buttons[0] != buttons[1] && joystickButton == buttons[matchedCombinationsCount])
                        {
                            matchedCombinationsCount++;
                            CheckButtonsCombination();
                        }
                        break;
                    case InputActionEventType.ButtonJustDoublePressed:
                        // Fires only when no press of this handler is already counted.
                        if (buttons[0] == buttons[1] && buttons[0] == joystickButton && matchedCombinationsCount == 0)
                            SetAction();
                        break;
                }
            }
        }

        public InputHandler(Rewired.Player player, JoystickInputModule joystickInputModule)
        {
            this.player = player;
            this.joystickInputModule = joystickInputModule;
            // Handlers are built at once, but Rewired events arrive only after InitRewired.
            ReinitConfigs();
        }

        public void ReinitConfigs()
        {
            var inputConfig = joystickInputModule.GetInputConfigByPlayerId(player.id);
            this.inputConfig = inputConfig;
            keyboardHandlers = inputConfig.keyboardsItems.Select(x => new KeyboardHandler(this, x)).ToList();
            joystickKeyHandlers = inputConfig.joystickItems.Select(x => new JoystickKeyHandler(this, x)).ToList();

            // Must follow the list assignments, because the activationMode setter iterates both
            // lists. It also puts activeMode back to Default.
            activationMode = Mode.Default;
        }

        public bool GetJoystickButton(Database.Input.Action action, Mode mode, ref JoystickButton joystickButton)
        {
            return inputConfig.GetJoystickButton(action, mode, ref joystickButton);
        }

        public void InitRewired()
        {
            // All three event types go to one delegate; DeinitRewired removes it for every type in
            // one call.
            player.AddInputEventDelegate(EventDataDelegate, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed);
            player.AddInputEventDelegate(EventDataDelegate, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased);
            player.AddInputEventDelegate(EventDataDelegate, UpdateLoopType.Update, InputActionEventType.ButtonJustDoublePressed);
        }

        public void DeinitRewired()
        {
            player.RemoveInputEventDelegate(EventDataDelegate);
        }

        /// <summary>
        /// Returns true, after restarting the map, only when a battle exists, the event is a press,
        /// and the button is System1.
        /// </summary>
        private bool RestartLevel(JoystickButton joystickButton, InputActionEventType inputActionEventType)
        {
            if (Battle.current == null)
                return false;
            if (inputActionEventType != InputActionEventType.ButtonJustPressed)
                return false;
            if (joystickButton != JoystickButton.System1)
                return false;
            Battle.current.RestartRanomMapWithLastMatchingParameters(true);
            return true;
        }

        private void EventDataDelegate(InputActionEventData data)
        {
            if (data.playerId != player.id)
                return;

            if (data.eventType == InputActionEventType.Update)
                return;

            if (data.eventType != InputActionEventType.ButtonJustDoublePressed && data.eventType != InputActionEventType.ButtonJustPressed && data.eventType != InputActionEventType.ButtonJustReleased)
                return;

            JoystickButton joystickButton;
            try{
                // The Rewired action name must parse, ignoring case, as a JoystickButton name; an
                // ArgumentException drops the event.
                joystickButton = (JoystickButton)Enum.Parse(typeof(JoystickButton), data.actionName, true);
            }catch (System.ArgumentException)
            {
                return;
            }

            if (inputConfig.ignoreJoystickKeys != null && inputConfig.ignoreJoystickKeys.Any(x => x == joystickButton))
                return;
            var battle = Battle.current;

            // Events outside a started battle are ignored, as are the stick axes below.
            if (battle == null || battle.status != Battle.Status.Started)
                return;

            if (joystickButton == JoystickButton.LeftStickVertical || joystickButton == JoystickButton.LeftStickHorizontal || joystickButton == JoystickButton.RightStickVertical || joystickButton == JoystickButton.RightStickHorizontal)
                return;

            // Saved so that a drop of the shared count back to zero can be detected after the
            // update.
            int prevMatchedCombinationsCount = this.joystickMatchedCombinationsCount;

            // Candidates are handlers in the current activation mode whose count equals the shared
            // count. A double press also admits double-click handlers whose button is this one and
            // whose activationMode equals activeMode. For example, with a shared count of 1, only
            // handlers that already have their first button held are updated.
            var cache = joystickKeyHandlers.Where(x => x.activationMode == activationMode && (x.matchedCombinationsCount == joystickMatchedCombinationsCount || (data.eventType == InputActionEventType.ButtonJustDoublePressed && x.isDoubleClick && x.buttons[0] == joystickButton && x.activationMode == activeMode))).ToList();

            if (cache.Count > 0)
            {
                // Max evaluates its selector for every element, so each candidate runs
                // HandleKeyAction and the highest resulting count becomes the shared count.
                joystickMatchedCombinationsCount = cache.Max(x => {
                    x.HandleKeyAction(data.eventType, joystickButton);
                    return x.matchedCombinationsCount;
                });
            }

            // In the None or Default activation mode, releasing a partial combination returns the
            // mode to Default. For example, a count going from 1 to 0 calls SetMode(Default),
            // keeping the previous input source.
            if (activationMode == Mode.None || activationMode == Mode.Default)
            {
                if (prevMatchedCombinationsCount > this.joystickMatchedCombinationsCount && joystickMatchedCombinationsCount == 0)
                    SetMode(Mode.Default, lastInputSource);
            }

            ApplyChanges();
        }

        private void SetMode(Mode mode, InputSource inputSource)
        {
            // Only a real change raises the flag and updates lastInputSource; setting the same
            // mode again is silent.
            if (activeMode != mode)
            {
                isModeChanged = true;
                lastInputSource = inputSource;
            }
            activeMode = mode;
        }

        private void SetAction(Database.Input.Action action, InputSource inputSource)
        {
            // Because ApplyChanges resets activeAction to None, firing the same action twice in a
            // row still counts as a change.
            if (activeAction != action)
            {
                isActionChanged = true;
                lastInputSource = inputSource;
            }
            activeAction = action;
        }

        private void ApplyChanges()
        {
            if (!isActionChanged && !isModeChanged)
                return;

            // These early returns leave the flags set, so the pending change is dispatched by a
            // later call once a battle and a local player exist.
            if (Battle.current == null)
                return;
            var player = Battle.current.players.GetLocalPlayerByJoystickIndex(this.player.id);
            if (player == null)
                return;
            var joystickEventData = joystickInputModule.GetJoystickEventData(player);
            joystickEventData.inputSource = lastInputSource;

            if (isActionChanged)
            {
                // When both changed, the action event is raised before the mode event, and the two
                // flags are cleared separately.
                Manager.onActionFired.Invoke(this.player.id, activeAction, lastInputSource, joystickEventData.delta);
                isActionChanged = false;
                joystickEventData.action = activeAction;
            }

            if (isModeChanged)
            {
                Manager.onModeChanged.Invoke(this.player.id, activeMode, lastInputSource);
                isModeChanged = false;
                joystickEventData.mode = activeMode;
            }

            // Cleared after each dispatch, so actions are one-shot while the mode persists.
            activeAction = Database.Input.Action.None;

            Battle.current?.GetRoot().OnJoystickKey(joystickEventData);
        }

        public void UpdateKeyboard()
        {
            // Only the player with id 0 reads the keyboard.
            if (player.id != 0)
                return;

            int prevMatchedCombinationsCount = this.keyboardMatchedCombinationsCount;

            bool isFound = false;

            keyboardHandlerCache.Clear();
            for (int i = 0; i < keyboardHandlers.Count; i++)
            {
                var keyboardHandler = keyboardHandlers[i];
                // Handlers outside the candidate set are not polled this frame, so their counts
                // stay as they were until they qualify again.
                if (keyboardHandler.matchedCombinationsCount == keyboardMatchedCombinationsCount && keyboardHandler.activationMode == activationMode)
                {
                    keyboardHandlerCache.Add(keyboardHandler);
                    isFound = true;
                }
            }

            if (isFound)
            {
                // Only reached when at least one candidate exists, so int.MinValue is always
                // replaced by a real count.
                int maxValue = int.MinValue;
                for (int i = 0; i < keyboardHandlerCache.Count; i++)
                {
                    var keyboardHandler = keyboardHandlerCache[i];
                    keyboardHandler.Update();
                    if(maxValue <= keyboardHandler.matchedCombinationsCount)
                    {
                        maxValue = keyboardHandler.matchedCombinationsCount;
                    }
                }
                keyboardMatchedCombinationsCount = maxValue;
            }

            // Same return-to-Default rule as for joystick events, applied to the keyboard count.
            if (activationMode == Mode.None || activationMode == Mode.Default)
            {
                if (prevMatchedCombinationsCount > this.keyboardMatchedCombinationsCount && keyboardMatchedCombinationsCount == 0)
                    SetMode(Mode.Default, lastInputSource);
            }

            ApplyChanges();
        }
    }
}
