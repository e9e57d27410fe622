/*
 * Shows a button-prompt icon for one or two logical input keys, and turns presses of those keys
 * into a button click and a delegate call. The setters register OnInput with Manager under the
 * player mask for both keys, and OnDeinit removes those registrations. Joystick connect and
 * disconnect events, and Apply on init and on window open, refresh the icon; the component hides
 * whenever no sprite is found. Input is acted on only while the owning window is active and this
 * component is visible, and it can be delayed one frame or filtered by the last joystick button
 * pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Plugins.Localization;
using UnityEngine.UI.Windows.Components;
using MW2.Database;
using MW2.Database.Input;
using System;
using MW2.Gameplay.Modules.Input;
using MW2.Managers.Input;
using Rewired;

namespace MW2.UI.Input {

    public class HotKeyComponent : ImageComponent {

        /// <summary>
        /// Key whose icon is shown and whose presses are handled; None means it is not registered.
        /// </summary>
        public Manager.InputKey inputKey;
        /// <summary>
        /// Extra key that also triggers OnInput; it is registered, but the icon is always looked up
        /// for inputKey.
        /// </summary>
        public Manager.InputKey inputKeySecond;
        /// <summary>
        /// Players whose input counts, one bit per player; the connect handlers test bit 1 &lt;&lt;
        /// player.id against this mask.
        /// </summary>
        [BitMask(typeof(InputPlayerIndex))]
        public InputPlayerIndex playerIndex = InputPlayerIndex.Main;
        /// <summary>
        /// Picks which kind of recent joystick button suppresses handling; see OnInputNextFrame.
        /// </summary>
        public InputFilter inputFilter = InputFilter.None;
        /// <summary>
        /// Shown instead when a matching controller disconnects and GetIcon finds nothing.
        /// </summary>
        public Sprite defaultIcon;
        public ButtonComponent buttonAction;
        /// <summary>
        /// When true, OnInput defers handling to the next frame through a coroutine.
        /// </summary>
        public bool waitForNextFrame = false;
        /// <summary>
        /// The icon is hidden unless the last active player's joystick mode shares a bit with this
        /// mask.
        /// </summary>
        [BitMask(typeof(JoystickInputModule.JoystickMode))]
        public JoystickInputModule.JoystickMode joystickMode = JoystickInputModule.JoystickMode.Full | JoystickInputModule.JoystickMode.Half | JoystickInputModule.JoystickMode.Dual;
        /// <summary>
        /// Passed to Manager.GetIcon when the sprite is looked up.
        /// </summary>
        public bool autoConvertToPlatform = false;
        /// <summary>
        /// The icon is hidden unless the last active player's input platform shares a bit with this
        /// mask.
        /// </summary>
        [BitMask(typeof(Platform))]
        public Platform activePlatforms = Platform.Windows | Platform.Switch | Platform.PS4 | Platform.XboxOne;
        /// <summary>
        /// When false, no joystick listeners are added and UpdateInfo does nothing, so the icon
        /// changes only through the setters.
        /// </summary>
        public bool autoEvents = true;

        /// <summary>
        /// Receives each accepted input with its delta and pressed flag; it is set, combined or
        /// cleared by the three callback methods.
        /// </summary>
        private System.Action<Vector2, bool> callback;
        
        public override void OnInit() {
            
            base.OnInit();

            // Starts hidden; UpdateIcon shows it once a sprite is found.
            this.showOnStart = false;
            // Each setter calls RemoveCallback for the current mask and keys before AddCallback,
            // then refreshes the icon.
            this.SetInputKey(this.inputKey);
            this.SetPlayerIndex(this.playerIndex);
            
            if (this.autoEvents == true) {

                JoystickInputModule.onJoystickConnected.AddListener(this.OnJoystickConnected);
                JoystickInputModule.onJoystickDisconnected.AddListener(this.OnJoystickDisconnected);

            }
            
            // Covers the autoEvents == false case, where UpdateInfo below does nothing.
            this.UpdateIcon();
            this.UpdateInfo();
            
        }

        public override void OnWindowOpen() {
            
            base.OnWindowOpen();
            
            // Re-reads every player's connection state each time the window opens.
            this.UpdateInfo();
            
        }

        public override void OnDeinit(System.Action callback) {
            
            base.OnDeinit(callback);

            if (this.autoEvents == true) {
                JoystickInputModule.onJoystickConnected.RemoveListener(this.OnJoystickConnected);
                JoystickInputModule.onJoystickDisconnected.RemoveListener(this.OnJoystickDisconnected);
            }
            
            // Removal uses playerIndex, the same mask the callbacks were registered under.
            Manager.RemoveCallback(this.playerIndex, this.inputKey, this.OnInput);
            Manager.RemoveCallback(this.playerIndex, this.inputKeySecond, this.OnInput);
            
            // Drops all subscribers, so no delegate is kept after deinit.
            this.callback = null;
            
        }

        public void UpdateInfo() {
            
            if (this.autoEvents == true) {
                this.Apply();
            }
            
        }

        /// <summary>
        /// Runs the connect or disconnect handler for every player, chosen by isJoystickConnected
        /// indexed by player id. The handlers ignore players outside the mask, so only matching
        /// players cause a refresh.
        /// </summary>
        public void Apply() {
            
            var players = ReInput.players.Players;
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
        /// Unregisters under the old mask before storing the new one, then registers each non-None
        /// key again. A None mask leaves nothing registered.
        /// </summary>
        public void SetPlayerIndex(InputPlayerIndex playerIndex) {

            Manager.RemoveCallback(this.playerIndex, this.inputKey, this.OnInput);
            Manager.RemoveCallback(this.playerIndex, this.inputKeySecond, this.OnInput);

            this.playerIndex = playerIndex;
            
            if (this.inputKey != Manager.InputKey.None && this.playerIndex != InputPlayerIndex.None) {
                Manager.AddCallback(this.playerIndex, this.inputKey, this.OnInput);
            }
            
            if (this.inputKeySecond != Manager.InputKey.None && this.playerIndex != InputPlayerIndex.None) {
                Manager.AddCallback(this.playerIndex, this.inputKeySecond, this.OnInput);
            }
            
            this.UpdateIcon();

        }
        
        /// <summary>
        /// Replaces only the primary key; the second key is removed and re-added unchanged, so both
        /// stay registered under the current mask.
        /// </summary>
        public void SetInputKey(Manager.InputKey inputKey) {

            Manager.RemoveCallback(this.playerIndex, this.inputKey, this.OnInput);
            Manager.RemoveCallback(this.playerIndex, this.inputKeySecond, this.OnInput);

            this.inputKey = inputKey;

            if (this.inputKey != Manager.InputKey.None && this.playerIndex != InputPlayerIndex.None) {
                Manager.AddCallback(this.playerIndex, this.inputKey, this.OnInput);
            }
            
            if (this.inputKeySecond != Manager.InputKey.None && this.playerIndex != InputPlayerIndex.None) {
                Manager.AddCallback(this.playerIndex, this.inputKeySecond, this.OnInput);
            }
            
            this.UpdateIcon();
            
        }

        private void OnJoystickConnected(Player player) {
            
            var playerIndex = this.playerIndex;
            // Any player bit also makes the Main player's controller count, so these
            // icons refresh when Main connects or disconnects.
            if ((playerIndex & InputPlayerIndex.Any) != 0) playerIndex |= InputPlayerIndex.Main;

            // Player id n maps to bit 1 << n. For example, id 2 gives 4, which matches only if
            // that bit is set in the widened mask.
            var _playerIndex = (InputPlayerIndex)(1 << player.id);
            if ((playerIndex & _playerIndex) != 0) {
                
                this.UpdateIcon();
                
            }
            
        }

        /// <summary>
        /// Unlike the connect handler, this falls back to defaultIcon when GetIcon returns null, so
        /// a set defaultIcon keeps the prompt shown.
        /// </summary>
        private void OnJoystickDisconnected(Player player) {
            
            var playerIndex = this.playerIndex;
            if ((playerIndex & InputPlayerIndex.Any) != 0) playerIndex |= InputPlayerIndex.Main;

            var _playerIndex = (InputPlayerIndex)(1 << player.id);
            if ((playerIndex & _playerIndex) != 0) {
                
                var icon = this.GetIcon();
                icon = icon ?? this.defaultIcon;
                this.UpdateIcon(icon);
                
            }
            
        }

        public void SetCallback(System.Action<Vector2, bool> callback) {

            this.callback = callback;
            
        }

        /// <summary>
        /// Uses delegate combination: adding the same handler twice makes it run twice, and each
        /// RemoveCallback call removes one copy.
        /// </summary>
        public void AddCallback(System.Action<Vector2, bool> callback) {

            this.callback += callback;
            
        }
        
        public void RemoveCallback(System.Action<Vector2, bool> callback) {
            
            this.callback -= callback;
            
        }
        
        /// <summary>
        /// Returns null, which hides the component, when the platform of the last player to give
        /// input is outside activePlatforms or that player's joystick mode is outside joystickMode.
        /// </summary>
        private Sprite GetIcon() {
            
            var inputPlatform = JoystickInputModule.GetInputPlatform(JoystickInputModule.lastPlayerInputIndex, true);
            if ((this.activePlatforms & inputPlatform) == 0) return null;
            var icon = Manager.GetIcon(this.playerIndex, this.inputKey, this.autoConvertToPlatform);

            var joystickMode = JoystickInputModule.GetJoystickMode(JoystickInputModule.lastPlayerInputIndex);
            if ((this.joystickMode & joystickMode) == 0) icon = null;
            
            return icon;
            
        }
        
        /// <summary>
        /// A null sprite hides the whole component; otherwise the component is shown and given the
        /// sprite.
        /// </summary>
        private void UpdateIcon(Sprite icon) {
            
            if (icon == null) {

                this.Hide(AppearanceParameters.Default().ReplaceForced());

            } else {

                this.Show(AppearanceParameters.Default().ReplaceForced());
                this.SetImage(icon);

            }
            
        }
        
        private void UpdateIcon() {
            
            var icon = this.GetIcon();
            this.UpdateIcon(icon);
            
        }

        /// <summary>
        /// Registered for both keys; the key passed in is handed on but not used to tell them
        /// apart.
        /// </summary>
        public void OnInput(Manager.InputKey inputKey, Vector2 delta, bool pressed) {

            if (this.waitForNextFrame == true) {

                ME.Coroutines.RunNextFrame(() => {

                    // Unity's overloaded equality reports a destroyed component as null, so a
                    // component destroyed before the next frame does nothing.
                    if (this == null) return;
                    
                    this.OnInputNextFrame(inputKey, delta, pressed);
                    
                });
                
            } else {
                
                this.OnInputNextFrame(inputKey, delta, pressed);
                
            }

        }

        private void OnInputNextFrame(Manager.InputKey inputKey, Vector2 delta, bool pressed) {
            
            var window = this.GetWindow();
            if (window == null) return;

            // Ignores input while the window is not Active or this component is hidden, which
            // includes every case where no icon was found.
            if (window.GetActiveState() != ActiveState.Active || this.IsVisible() == false) return;

            var ignoreDPad = false;
            var ignoreStick = false;
            
            // Classifies the last joystick button: DPadDown, DPadLeft, DPadRight and None count as
            // d-pad, and the left stick axes count as stick.
            var lastButton = JoystickInputModule.GetLastJoystickButton();
            if (lastButton == JoystickButton.DPadDown || 
                lastButton == JoystickButton.DPadLeft || 
                lastButton == JoystickButton.DPadRight || 
                lastButton == JoystickButton.None) {

                ignoreDPad = true;

            } else if (lastButton == JoystickButton.LeftStickHorizontal || lastButton == JoystickButton.LeftStickVertical) {

                ignoreStick = true;

            }

            // && binds tighter than ||, so each filter is paired with its own flag. Example: with
            // IgnoreStick and a last button of LeftStickVertical, ignoreStick is true and nothing
            // fires; with a last button of DPadLeft, the same filter lets the input through.
            if (this.inputFilter == InputFilter.None ||
                this.inputFilter == InputFilter.IgnoreDPad && ignoreDPad == false ||
                this.inputFilter == InputFilter.IgnoreStick && ignoreStick == false) {

                if (this.buttonAction != null) {

                    // The button is clicked only on press, while callback also receives releases.
                    if (pressed == true) this.buttonAction.Click();
                    
                }
                
                if (this.callback != null) this.callback(delta, pressed);
                
            }
            
        }
        
        /// <summary>
        /// The values are single bits, but inputFilter is compared by equality.
        /// </summary>
        public enum InputFilter : byte {

            None = 0,
            IgnoreStick = 1 << 0,
            IgnoreDPad = 1 << 1,

        }

    }

}
