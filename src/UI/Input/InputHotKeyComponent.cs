/*
 * Acts as an on-screen hot key for one local player. It shows an icon for an action or joystick
 * button, and when that input arrives it clicks an optional button, raises onAction and sends an
 * analytics event. The component is shown and active only when the mode configured for the current
 * input source equals the mode Manager reports. Input reaches Apply through two listeners, raw
 * joystick buttons and fired actions, each checked against player, active flag, shown state and
 * top window. A parameters object can override its settings in Setup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Analytics;
using MW2.Database.Input;
using MW2.Gameplay.Modules.Input;
using MW2.Managers.Input;

namespace MW2.UI.Input {
    
    public class InputHotKeyComponent : WindowComponent {

        /// <summary>
        /// Mode that must be reported while a joystick is the input source for the component to
        /// show.
        /// </summary>
        [Header("Input Hot Key Component")]
        public Mode mode;
        /// <summary>
        /// The same requirement for keyboard and mouse input.
        /// </summary>
        public Mode modeStandalone;
        public Action action;
        /// <summary>
        /// Raw button that triggers Apply through OnJoystickInput; with None, an icon can still
        /// come from action.
        /// </summary>
        public JoystickButton joystickButton = JoystickButton.None;
        [Header("Optional")]
        public Image icon;
        /// <summary>
        /// Rewired player id; every listener drops events for other players.
        /// </summary>
        public int localPlayerIndex = 0;
        public OnActionEvent onAction = new OnActionEvent();
        [Header("Events")]
        public Button button;
        
        /// <summary>
        /// Last mode accepted by OnModeChanged, Default until then; the connect handlers and
        /// UpdateIcon reuse it.
        /// </summary>
        private Mode lastMode = Mode.Default;
        private InputSource lastInputSource;
        /// <summary>
        /// Set by UpdateMode; both input paths ignore events while it is false.
        /// </summary>
        private bool isActive = false;
        
        public override void Setup(IComponentParameters parameters) {
            
            base.Setup(parameters);

            // Parameters of any other type leave the fields unchanged.
            var p = parameters as InputHotKeyComponentParameters;
            if (p != null) p.Setup(this);
            
        }

        public override void OnInit() {

            base.OnInit();

            var inputSource = JoystickInputModule.GetLastInputSource(this.localPlayerIndex);
            // Passes Default as the reported mode. If inputSource also equals lastInputSource's
            // initial value, the early return in OnModeChanged skips UpdateMode here.
            this.OnModeChanged(this.localPlayerIndex, Mode.Default, inputSource);
            this.UpdateIcon();

            // These listeners are added after the first mode update and removed in OnDeinit.
            JoystickInputModule.onJoystickConnected.AddListener(this.OnJoystickConnected);
            JoystickInputModule.onJoystickDisconnected.AddListener(this.OnJoystickDisconnected);
            Manager.onJoystickInput.AddListener(this.OnJoystickInput);
            Manager.onModeChanged.AddListener(this.OnModeChanged);
            Manager.onActionFired.AddListener(this.OnAction);
            
            this.UpdateJoysticks();

        }

        public override void OnDeinit(System.Action callback) {
            
            base.OnDeinit(callback);

            JoystickInputModule.onJoystickConnected.RemoveListener(this.OnJoystickConnected);
            JoystickInputModule.onJoystickDisconnected.RemoveListener(this.OnJoystickDisconnected);
            
            Manager.onJoystickInput.RemoveListener(this.OnJoystickInput);
            // Goes through the public method, which can also be called on its own to stop
            // following mode changes.
            this.RemoveListenerForModeChangedEvent();
            Manager.onActionFired.RemoveListener(this.OnAction);
            
        }

        public void RemoveListenerForModeChangedEvent() {
            
            Manager.onModeChanged.RemoveListener(this.OnModeChanged);
            
        }
        
        public override void OnWindowActive() {
            
            base.OnWindowActive();
            
            // Re-reads connection states each time the window becomes active.
            this.UpdateJoysticks();
            
        }

        public void UpdateJoysticks() {
            
            var players = Rewired.ReInput.players.Players;
            for (int i = 0; i < players.Count; ++i) {

                var player = players[i];
                
                if (JoystickInputModule.isJoystickConnected[player.id] == true) {

                    this.OnJoystickConnected(player);
                    
                } else {
                    
                    this.OnJoystickDisconnected(player);
                    
                }

            }
            
        }
        
        /// <summary>
        /// Reapplies the last reported mode with the last input source, which can show or hide the
        /// component, then redraws the icon.
        /// </summary>
        private void OnJoystickConnected(Rewired.Player player) {
            
            if (this.localPlayerIndex == player.id) {
            
                this.UpdateMode(this.lastMode);
                this.UpdateIcon();
                
            }
            
        }

        private void OnJoystickDisconnected(Rewired.Player player) {
            
            if (this.localPlayerIndex == player.id) {
                
                this.UpdateMode(this.lastMode);
                this.UpdateIcon();
                
            }
            
        }
        
        private void OnJoystickInput(int index, Rewired.InputActionEventType eventType, JoystickButton button, Vector2 delta) {

            if (this.localPlayerIndex != index) return;

            if (this.isActive == false) return;
            
            if (this.GetComponentState() != WindowObjectState.Shown) return;
            
            // Only hot keys in the topmost window react; a covered window ignores the press.
            if (WindowSystem.GetTopWindow() != this.GetWindow()) return;
            
            if (this.joystickButton != button) return;
            
            this.Apply(delta);
            
        }
        
        public void OnModeChanged(int playerIndex, Mode mode, InputSource inputSource) {

            // Unity's overloaded equality treats a destroyed component as null, so a destroyed
            // component does nothing.
            if (this == null) return;

            if (this.localPlayerIndex != playerIndex) return;
            // A repeated report with the same mode and source changes nothing.
            if (this.lastMode == mode && this.lastInputSource == inputSource) return;
            
            this.UpdateMode(mode, inputSource);
            this.lastMode = mode;
            this.lastInputSource = inputSource;

        }

        private void OnAction(int playerIndex, Action action, InputSource inputSource, Vector2 delta) {

            if (this.localPlayerIndex != playerIndex) return;
            if (this.action != action) return;

            if (this.isActive == false) return;
            if (this.GetComponentState() != WindowObjectState.Shown) return;
            if (WindowSystem.GetTopWindow() != this.GetWindow()) return;

            // Example: an action from keyboard and mouse maps to modeStandalone. If that differs
            // from the last reported mode, the action is ignored.
            var _mode = this.GetModeFromSource(inputSource);
            if (_mode != this.lastMode) return;
            
            this.Apply(delta);
            
        }
        
        public void UpdateIcon() {

            this.UpdateIcon(this.lastMode);

        }

        public void UpdateMode(Mode mode) {
            
            this.UpdateMode(mode, this.lastInputSource);
            
        }
        
        public void UpdateMode(Mode mode, InputSource inputSource) {

            var _mode = this.GetModeFromSource(inputSource);
            // Example: with mode Default, a Default report from Joystick shows the component. The
            // same report from KeyboardAndMouse, with a different modeStandalone, hides it. Any
            // other source maps to None and hides it.
            if (_mode != mode || _mode == Mode.None) {

                this.isActive = false;
                this.Hide(); 
                
            } else {

                this.UpdateIcon(_mode);
                this.isActive = true;
                this.Show();

            }

        }

        private Mode GetModeFromSource(InputSource inputSource) {
            
            if (inputSource == InputSource.Joystick) return this.mode;
            if (inputSource == InputSource.KeyboardAndMouse) return this.modeStandalone;

            return Mode.None;
        }
        
        private void UpdateIcon(Mode mode) {

            if (mode == Mode.None) return;
            
            // Nothing can be looked up when neither an action nor a button is set, so the existing
            // sprite is kept.
            if (this.action == Action.None && this.joystickButton == JoystickButton.None) return;
            
            if (this.icon == null) return;
            
            var inputPlayerIndex = Manager.GetInputPlayerIndexById(this.localPlayerIndex);
            var spr = Manager.GetIcon(inputPlayerIndex, mode, this.action, this.joystickButton);
            // A missing sprite disables the Image instead of hiding the whole component; the color
            // is reset to white each time.
            this.icon.enabled = (spr != null);
            this.icon.sprite = spr;
            this.icon.color = Color.white;
            
        }

        /// <summary>
        /// A non-interactable button blocks everything, including onAction and the analytics event.
        /// Without a button, onAction still fires.
        /// </summary>
        public void Apply(Vector2 delta) {
            
            if (this.button != null && this.button.interactable == false) return;

            if (this.button != null) this.button.onClick.Invoke();
            this.onAction.Invoke(delta);

            // Sends the action name even when the trigger was joystickButton.
            Analytics.SendEvent(this.GetWindow().windowId, "hotkey", this.action.ToString());
            
        }

        [System.Serializable]
        public class OnActionEvent : ME.Events.SimpleEvent<Vector2> { }
        
    }

}
