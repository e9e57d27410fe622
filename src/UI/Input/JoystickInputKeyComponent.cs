/*
 * Binds one input key for a set of players to a UI control. Setup registers OnKeyDown with the
 * input manager. On a press while the window is active and the component is visible, OnKeyDown
 * records a direction from the input delta and fires the button, the button component and
 * onAction. With hold on, Update keeps firing at a growing rate until release. Joystick connect
 * and disconnect events refresh the key icon and show or hide the component, and OnDeinit undoes
 * every registration.
 */
namespace MW2.UI.Input {

    using UnityEngine.UI.Windows.Components;

    public class JoystickInputKeyComponent : UnityEngine.UI.Windows.WindowComponent {

        [UnityEngine.HeaderAttribute("Input Hot Key Component")]
        [BitMaskAttribute(typeof(MW2.Managers.Input.InputPlayerIndex))]
        public MW2.Managers.Input.InputPlayerIndex playerMask = MW2.Managers.Input.InputPlayerIndex.Any;
        public MW2.Managers.Input.Manager.InputKey inputKey;
        public bool hold = false;
        [ReadOnlyAttribute("hold", false, false, false)]
        public float holdAcceleration = 20f;
        [ReadOnlyAttribute("hold", false, false, false)]
        public float holdMaxSpeed = 60f;

        [UnityEngine.HeaderAttribute("Optional")]
        public UnityEngine.UI.Image icon;

        [UnityEngine.HeaderAttribute("Events")]
        public UnityEngine.UI.Button button;
        public UnityEngine.UI.Windows.Components.ButtonComponent buttonComponent;
        public OnActionEvent onAction = new OnActionEvent();
        public bool autoConnectedEvents = true;
        private bool isActive = false;
        private UnityEngine.UI.Windows.NavigationSide direction;
        private bool pressed;
        private float holdCurrentSpeed;
        private float holdCurrentValue;

        [System.Serializable]
        public class OnActionEvent : ME.Events.SimpleEvent {  }

        /// <summary>
        /// Parameter values are written straight into the fields without re-registering the key.
        /// They reach the input manager through the Setup(playerMask, inputKey) call that OnInit
        /// makes.
        /// </summary>
        public override void Setup(IComponentParameters parameters) {

            base.Setup(parameters);

            var p = (parameters as JoystickInputKeyComponentParameters);
            if (p != null) p.Setup(this);

        }

        public override void OnInit() {
            
            base.OnInit();

            this.Setup(this.playerMask, this.inputKey);

            if (this.autoConnectedEvents == true) {
                var list = MW2.Gameplay.Modules.Input.JoystickInputModule.onJoystickConnected;
                list.AddListener(OnJoystickConnected);
                list = MW2.Gameplay.Modules.Input.JoystickInputModule.onJoystickDisconnected;
                list.AddListener(OnJoystickDisconnected);

                // Runs each Rewired player through the connect or disconnect handler once, so the
                // component starts in the state the current pads imply instead of waiting for the
                // next event.
                var players = Rewired.ReInput.players.Players;
                for (int i = 0; i < players.Count; ++i) {
                    var p = players[i];
                    if (MW2.Gameplay.Modules.Input.JoystickInputModule.isJoystickConnected[p.id] == true) {
                        this.OnJoystickConnected(p);
                    } else {
                        this.OnJoystickDisconnected(p);
                    }
                }
            }
            
        }

        public override void OnDeinit(System.Action callback) {
            
            base.OnDeinit(callback);

            if (this.autoConnectedEvents == true) {
                var list = MW2.Gameplay.Modules.Input.JoystickInputModule.onJoystickConnected;
                list.RemoveListener(OnJoystickConnected);
                list = MW2.Gameplay.Modules.Input.JoystickInputModule.onJoystickDisconnected;
                list.RemoveListener(OnJoystickDisconnected);
            }
            
            // RemoveCallback must be given the same mask and key that were used when the callback
            // was added.
            if (this.inputKey != MW2.Managers.Input.Manager.InputKey.None) {
                MW2.Managers.Input.Manager.RemoveCallback(this.playerMask, this.inputKey, this.OnKeyDown);
            }
            this.onAction.RemoveAllListeners();

        }

        
        /// <summary>
        /// Unlike Setup and OnDeinit, this removes the callback even when inputKey is None.
        /// </summary>
        public virtual void Clear() {

            MW2.Managers.Input.Manager.RemoveCallback(this.playerMask, this.inputKey, this.OnKeyDown);

        }
        
        private void OnJoystickConnected(Rewired.Player actor) {

            this.DoUpdate();
            
            // Show happens only while the window is active. Otherwise a connect only refreshes the
            // icon.
            if (this.GetWindow().GetActiveState() == UnityEngine.UI.Windows.ActiveState.Active) {

                this.Show();
                
            }
            
        }

        private void OnJoystickDisconnected(Rewired.Player player) {
            
            if (this.GetWindow().GetActiveState() == UnityEngine.UI.Windows.ActiveState.Active) {

                // Hides only if this player's pad is reported not connected. Otherwise the icon is
                // refreshed and the component is shown.
                var value = MW2.Gameplay.Modules.Input.JoystickInputModule.isJoystickConnected[player.id];
                if (value == false) {
                    
                    this.Hide();

                } else {
                    
                    this.DoUpdate();
                    this.Show();
                    
                }
            }
            
        }
        
        public MW2.Managers.Input.Manager.InputKey GetInputKey() {

            return this.inputKey;

        }

        public UnityEngine.UI.Windows.NavigationSide GetDirection() {

            return this.direction;

        }

        public void AddCallback(System.Action callback) {
            
            this.onAction.AddListener(callback);
            
        }

        public void RemoveCallback(System.Action callback) {
            
            this.onAction.RemoveListener(callback);
            
        }

        public void Setup(MW2.Managers.Input.InputPlayerIndex playerMask, MW2.Managers.Input.Manager.InputKey inputKey) {

            // The old callback is removed with the old mask and key before those fields are
            // overwritten, or it could never be removed. The remove just before the add keeps the
            // new pair from being registered twice.
            if (this.inputKey != MW2.Managers.Input.Manager.InputKey.None) {
                MW2.Managers.Input.Manager.RemoveCallback(this.playerMask, this.inputKey, this.OnKeyDown);
            }

            this.playerMask = playerMask;
            this.inputKey = inputKey;
            if (this.inputKey != MW2.Managers.Input.Manager.InputKey.None) {
                MW2.Managers.Input.Manager.RemoveCallback(this.playerMask, this.inputKey, this.OnKeyDown);
                MW2.Managers.Input.Manager.AddCallback(this.playerMask, this.inputKey, this.OnKeyDown);
                
                this.DoUpdate();
            }

        }

        public override void OnWindowActive() {
            
            base.OnWindowActive();

            this.isActive = true;
            this.DoUpdate();

        }

        public override void OnWindowInactive() {
            
            base.OnWindowInactive();

            this.isActive = false;
            this.DoUpdate();

        }

        private void OnKeyDown(MW2.Managers.Input.Manager.InputKey inputKey, UnityEngine.Vector2 delta, bool pressed) {
            
            // Any call that fails one of the four checks, including a release, stops a running
            // hold repeat and zeroes its speed. holdCurrentValue is kept.
            if (pressed == true && this.isActive == true && this.IsVisible() == true && this.rootComponent.IsVisible() == true) {
                
                this.direction = UnityEngine.UI.Windows.NavigationSide.None;

                // Horizontal input wins over vertical: a delta of (0.5, 1) gives Right, and a zero
                // delta leaves None.
                if (delta.x > 0f) {

                    this.direction = UnityEngine.UI.Windows.NavigationSide.Right;

                } else if (delta.x < 0f) {

                    this.direction = UnityEngine.UI.Windows.NavigationSide.Left;

                } else if (delta.y > 0f) {
                    
                    this.direction = UnityEngine.UI.Windows.NavigationSide.Up;

                } else if (delta.y < 0f) {
                    
                    this.direction = UnityEngine.UI.Windows.NavigationSide.Down;

                }
                
                this.DoUpdate();
                // The press fires once here. Setting pressed afterwards lets Update repeat it
                // while hold is on.
                this.Apply();

                this.pressed = true;
                
            } else {

                this.holdCurrentSpeed = 0f;
                this.pressed = false;
                
            }

            
        }

        public void Update() {

            if (this.pressed == true && this.hold == true) {
                
                // Speed grows by holdAcceleration per second up to holdMaxSpeed, and the counter
                // gains speed per second, firing when it passes 1. With the defaults of 20 and 60,
                // speed reaches 10 after half a second, so a repeat then comes about every tenth
                // of a second. After three seconds speed is capped at 60.
                this.holdCurrentSpeed += UnityEngine.Time.deltaTime * this.holdAcceleration;
                if (this.holdCurrentSpeed > this.holdMaxSpeed) {
                    
                    this.holdCurrentSpeed = this.holdMaxSpeed;

                }

                this.holdCurrentValue += UnityEngine.Time.deltaTime * this.holdCurrentSpeed;
                if (this.holdCurrentValue > 1f) {
                    
                    // Resetting to 0 rather than subtracting 1 drops any overshoot, so at most one
                    // repeat fires per frame.
                    this.holdCurrentValue = 0f;
                    
                    this.Apply();
                    
                }
                
            }

        }

        public void DoUpdate() {
            
            if (this.icon != null) {
                var icon = MW2.Managers.Input.Manager.GetIcon(this.playerMask, this.inputKey, false);
                // The image is hidden when the input manager has no icon for this key and mask.
                this.icon.enabled = icon != null;
                this.icon.sprite = icon;
                this.icon.color = UnityEngine.Color.white;
            }

        }

        public void Apply() {

            // If either attached control is non-interactable, the whole action is blocked,
            // onAction included.
            if (this.button != null && this.button.interactable == false) return;
            if (this.buttonComponent != null && this.buttonComponent.IsInteractable() == false) return;

            if (this.buttonComponent != null) this.buttonComponent.Click();
            if (this.button != null) this.button.onClick.Invoke();

            this.onAction.Invoke();

        }
        
    }

}
