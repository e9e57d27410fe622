/*
 * Shows the on-screen action and back buttons only when no joystick is connected for playerId and
 * the window is active. Each button needs two flags. One is set by assigning a callback and
 * cleared at every show start. The other is a manual flag, toggled by the Show and Hide methods,
 * that persists across shows. UpdateStates recomputes both buttons from these flags, the joystick
 * table and the window state. It runs on every flag change, on window activation and deactivation,
 * and on joystick connect or disconnect for this player.
 */
using MW2.Gameplay.Modules.Input;
using Rewired;
using UnityEngine.UI.Windows.Components;

namespace UnityEngine.UI.Windows.Modules {
    public class NoConsoleKeys : WindowModule {
        
        public UnityEngine.UI.Windows.Components.ButtonComponent actionButton;
        
        public UnityEngine.UI.Windows.Components.ButtonComponent backButton;
        
        public int playerId;
        
        /// <summary>
        /// Set when a callback is assigned and cleared in OnShowBegin. Callbacks must therefore be
        /// set again on every show for the buttons to appear.
        /// </summary>
        private bool showAction;
        
        private bool showBack;
        
        /// <summary>
        /// Manual overrides, true by default. OnShowBegin does not reset them.
        /// </summary>
        private bool showActionManual = true;
        
        private bool showBackManual = true;
        
        /// <summary>
        /// The joystick events are static, so listeners are added here and removed in OnDeinit.
        /// Without the removal, a deinitialized module would keep receiving joystick events.
        /// </summary>
        public override void OnInit() {
            base.OnInit();
            MW2.Gameplay.Modules.Input.JoystickInputModule.onJoystickConnected.AddListener(this.OnJoystickConnected);
            MW2.Gameplay.Modules.Input.JoystickInputModule.onJoystickDisconnected.AddListener(this.OnJoystickDisconnected);
        }
        
        public override void OnDeinit(System.Action callback) {
            base.OnDeinit(callback);
            MW2.Gameplay.Modules.Input.JoystickInputModule.onJoystickConnected.RemoveListener(this.OnJoystickConnected);
            MW2.Gameplay.Modules.Input.JoystickInputModule.onJoystickDisconnected.RemoveListener(this.OnJoystickDisconnected);
        }
        
        public void HideAction() {
            this.showActionManual = false;
            this.UpdateStates();
        }
        
        public void ShowAction() {
            this.showActionManual = true;
            this.UpdateStates();
        }
        
        public void HideBack() {
            this.showBackManual = false;
            this.UpdateStates();
        }
        
        public void ShowBack() {
            this.showBackManual = true;
            this.UpdateStates();
        }
        
        /// <summary>
        /// Does not call UpdateStates, so the buttons keep their current visibility until the next
        /// activation or callback assignment.
        /// </summary>
        public override void OnShowBegin() {
            base.OnShowBegin();
            this.showAction = false;
            this.showBack = false;
        }
        
        public void SetActionCallback(System.Action callback) {
            this.actionButton.SetCallback(callback);
            this.showAction = true;
            this.UpdateStates();
        }
        
        /// <summary>
        /// With no callback, the back button triggers the window's own back-button behaviour.
        /// </summary>
        public void SetBackCallback(System.Action callback = null) {
            if (callback != null) {
                this.backButton.SetCallback(callback);
            }
            else {
                this.backButton.SetCallback(new System.Action(this.GetWindow().events.backButtonBehaviour.Call));
            }
            this.showBack = true;
            this.UpdateStates();
        }
        
        public override void OnWindowActive() {
            base.OnWindowActive();
            this.UpdateStates();
        }
        
        public override void OnWindowInactive() {
            base.OnWindowInactive();
            this.UpdateStates();
        }
        
        /// <summary>
        /// Events for other players are ignored.
        /// </summary>
        private void OnJoystickConnected(Player player) {
            if (player.id == this.playerId) {
                this.UpdateStates();
            }
        }
        
        private void OnJoystickDisconnected(Player player) {
            if (player.id == this.playerId) {
                this.UpdateStates();
            }
        }
        
        /// <summary>
        /// isJoystickConnected is indexed by playerId, so playerId must be a valid index into that
        /// table.
        /// </summary>
        public void UpdateStates() {
            this.actionButton.ShowHide(this.showActionManual && this.showAction && !MW2.Gameplay.Modules.Input.JoystickInputModule.isJoystickConnected[this.playerId] && this.GetWindow().GetActiveState() == ActiveState.Active);
            this.backButton.ShowHide(this.showBackManual && this.showBack && !MW2.Gameplay.Modules.Input.JoystickInputModule.isJoystickConnected[this.playerId] && this.GetWindow().GetActiveState() == ActiveState.Active);
        }
    }
}
