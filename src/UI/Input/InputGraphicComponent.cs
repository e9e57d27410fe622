/*
 * Shows an icon and a localized label for a string input key, both looked up from Manager for the
 * configured player mask. Both child components start hidden. They are refreshed on init, window
 * open and show end, and, when autoEvents is true, on joystick connect and disconnect for players
 * in the mask. A disconnect can put defaultIcon and defaultKey in place of the looked-up values.
 * No input callbacks are registered, so this component only displays.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Plugins.Localization;
using UnityEngine.UI.Windows.Components;
using MW2.Database;
using System;
using MW2.Gameplay.Modules.Input;
using MW2.Managers.Input;
using Rewired;

namespace MW2.UI.Input {

    public class InputGraphicComponent : WindowComponent {

        /// <summary>
        /// Lookup key passed to Manager.GetIcon and Manager.GetLocalizationKey.
        /// </summary>
        public string key;
        public InputPlayerIndex playerIndex = InputPlayerIndex.Main;
        /// <summary>
        /// Optional; each update method returns early when its target is null.
        /// </summary>
        public ImageComponent image;
        public TextComponent text;
        public Sprite defaultIcon;
        /// <summary>
        /// Label shown on disconnect in place of the looked-up text, unless it IsNone.
        /// </summary>
        public LocalizationKey defaultKey;
        /// <summary>
        /// When false, no joystick listeners are added and UpdateInfo does nothing.
        /// </summary>
        public bool autoEvents = true;

        public override void OnInit() {
            
            base.OnInit();

            // The children start hidden, so nothing appears until a lookup succeeds.
            if (this.image != null) this.image.showOnStart = false;
            if (this.text != null) this.text.showOnStart = false;
            
            // SetKey and SetPlayerIndex each refresh only the icon; the text is refreshed below.
            this.SetKey(this.key);
            this.SetPlayerIndex(this.playerIndex);

            if (this.autoEvents == true) {
                
                JoystickInputModule.onJoystickConnected.AddListener(this.OnJoystickConnected);
                JoystickInputModule.onJoystickDisconnected.AddListener(this.OnJoystickDisconnected);

            }
            
            this.UpdateIcon();
            this.UpdateText();
            this.UpdateInfo();
            
        }

        public override void OnWindowOpen() {
            
            base.OnWindowOpen();
            
            this.UpdateIcon();
            this.UpdateText();
            this.UpdateInfo();
            
        }

        /// <summary>
        /// Repeats the open-time refresh once the show has ended.
        /// </summary>
        public override void OnShowEnd() {
            
            base.OnShowEnd();
            
            this.UpdateIcon();
            this.UpdateText();
            this.UpdateInfo();
            
        }

        public override void OnDeinit(Action callback) {
            
            base.OnDeinit(callback);
            
            if (this.autoEvents == true) {
                JoystickInputModule.onJoystickConnected.RemoveListener(this.OnJoystickConnected);
                JoystickInputModule.onJoystickDisconnected.RemoveListener(this.OnJoystickDisconnected);
            }
            
        }

        public void UpdateInfo() {
            
            if (this.autoEvents == true) {
                this.Apply();
            }
            
        }

        /// <summary>
        /// Runs each player's connect or disconnect handler according to that player's current
        /// connection state; players outside the mask are ignored.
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
        /// Only the icon is refreshed; the text keeps its old lookup until another update runs.
        /// </summary>
        public void SetPlayerIndex(InputPlayerIndex playerIndex) {

            this.playerIndex = playerIndex;
            this.UpdateIcon();
            
        }
        
        public void SetKey(string key) {

            this.key = key;
            this.UpdateIcon();
            
        }

        private void OnJoystickConnected(Player player) {
            
            var playerIndex = this.playerIndex;
            // Any player bit also makes the Main player's controller count, as in
            // HotKeyComponent.
            if ((playerIndex & InputPlayerIndex.Any) != 0) playerIndex |= InputPlayerIndex.Main;

            var _playerIndex = (InputPlayerIndex)(1 << player.id);
            if ((playerIndex & _playerIndex) != 0) {
                
                this.UpdateIcon();
                this.UpdateText();
                
            }
            
        }

        private void OnJoystickDisconnected(Player player) {
            
            var playerIndex = this.playerIndex;
            if ((playerIndex & InputPlayerIndex.Any) != 0) playerIndex |= InputPlayerIndex.Main;

            var _playerIndex = (InputPlayerIndex)(1 << player.id);
            if ((playerIndex & _playerIndex) != 0) {

                // Defaults take priority over lookups. A set defaultKey is shown even if a
                // localization key exists; otherwise the live lookup decides, and it may hide the
                // text.
                if (this.defaultKey.IsNone() == false) {

                    if (this.text != null) {
                        this.text.SetText(this.defaultKey);
                        this.text.Show(AppearanceParameters.Default().ReplaceForced());
                    }

                } else {

                    this.UpdateText();

                }
                
                // Same rule for the image: a set defaultIcon replaces the lookup, and otherwise
                // UpdateIcon may hide the image.
                if (this.defaultIcon != null) {
    
                    if (this.image != null) {
                        this.image.SetImage(this.defaultIcon);
                        this.image.Show(AppearanceParameters.Default().ReplaceForced());
                    }

                } else {

                    this.UpdateIcon();
                    
                }

            }
            
        }

        private void UpdateText() {
            
            if (this.text == null) return;
            
            // A key with no entry yields IsNone, which hides the text.
            var localizationKey = Manager.GetLocalizationKey(this.playerIndex, this.key);
            if (localizationKey.IsNone() == true) {

                this.text.Hide(AppearanceParameters.Default().ReplaceForced());
                
            } else {

                this.text.Show(AppearanceParameters.Default().ReplaceForced());
                this.text.SetText(localizationKey);
                
            }
            
        }
        
        private void UpdateIcon() {
            
            if (this.image == null) return;
            
            // A null sprite hides the image.
            var icon = Manager.GetIcon(this.playerIndex, this.key);
            if (icon == null) {

                this.image.Hide(AppearanceParameters.Default().ReplaceForced());

            } else {

                this.image.Show(AppearanceParameters.Default().ReplaceForced());
                this.image.SetImage(icon);

            }
            
        }

    }

}
