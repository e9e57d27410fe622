/*
 * Holds one local player's input state: its player mask, a copy of the matching player settings
 * asset, and the input and icon info assets that fit its primary and secondary platforms. Manager
 * builds four of these and calls Init once per player; ReinitPlatform later refreshes only the
 * primary platform and its assets. Icon and localization queries choose primary or secondary icon
 * info and ask the joystick module for the player's config and mode. OnJoystickInput fans a key
 * event out to Manager's callbacks, adding aggregate movement keys.
 */
using System;
using MW2.Database;
using MW2.Database.Input;
using MW2.Database.Managers;
using MW2.Gameplay.Modules.Input;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.Managers.Input
{
    [System.Serializable]
    public class PlayerInput
    {
        [BitMask(typeof(InputPlayerIndex))]
        public InputPlayerIndex playerMask;
        public MW2.Database.Input.InputPlayerInfo settings;
        public MW2.Database.Input.InputInfo currentInfo;
        public MW2.Database.Input.InputIconInfo currentIconsInfo;
        public MW2.Database.Input.InputIconInfo secondaryCurrentIconsInfo;

        /// <summary>
        /// Joystick order 0–3 given by Manager, used as the player id in every joystick module
        /// query.
        /// </summary>
        public int playerIndex;

        public PlayerInput(int joystickOrder)
        {
            this.playerIndex = joystickOrder;
        }

        public void Init(InputPlayerIndex playerMask, MW2.Database.Input.Platform primaryInputPlatform)
        {
            this.playerMask = playerMask;

            var playerInfo = DatabaseManager.GetFilteredFirst<MW2.Database.Input.InputPlayerInfo>((settings) =>
            {
                // Picks the first settings asset whose player flag shares a bit with this mask.
                return (((byte)playerMask & (byte)settings.player) != 0x0);
            });
            // Object.Instantiate makes a copy, so setting the active platforms below changes the
            // copy and not the database asset.
            this.settings = (playerInfo != null ? UnityEngine.Object.Instantiate(playerInfo) : null);

            if (this.settings != null)
            {
                // Init primary platform
                this.settings.activePlatform = primaryInputPlatform;

                // Init secondary platform
                this.settings.secondaryActivePlatform = JoystickInputModule.GetDefaultPlatformInput();
                // Secondary icons are set only here and only when settings were found;
                // ReinitPlatform leaves them unchanged.
                this.secondaryCurrentIconsInfo = DatabaseManager.GetFilteredFirst<MW2.Database.Input.InputIconInfo>((info) => info.IsValid(this.settings.secondaryActivePlatform));
            }

            // The module sets up this player's input even when no settings asset matched.
            JoystickInputModule.instance.InitInputForPlayer(this);
            
            this.InitIcons();
        }

        public void InitIcons()
        {
            // Without settings the earlier currentInfo and currentIconsInfo values stay as they
            // were.
            if (this.settings == null) return;

            this.currentInfo = DatabaseManager.GetFilteredFirst<MW2.Database.Input.InputInfo>((info) => info.IsValid(this.settings.activePlatform));
            this.currentIconsInfo = DatabaseManager.GetFilteredFirst<MW2.Database.Input.InputIconInfo>((info) => info.IsValid(this.settings.activePlatform));
        }

        public void ReinitPlatform()
        {
            if (this.settings != null)
            {
                // Re-reads the platform for this joystick order, e.g. after a controller change,
                // then refreshes the primary assets.
                this.settings.activePlatform = JoystickInputModule.GetInputPlatform(this.playerIndex);
                this.InitIcons();
            }
        }

        public Sprite GetIcon(int playerId, MW2.Database.Input.Mode mode, MW2.Database.Input.Action action, JoystickButton joystickButton, PlatformPriority platformPriority)
        {
            // A Primary request falls back to the secondary icon info when currentIconsInfo is
            // null, yet the branch below still follows platformPriority.
            var iconInfo = platformPriority == PlatformPriority.Primary && this.currentIconsInfo != null ? this.currentIconsInfo : this.secondaryCurrentIconsInfo;
            if (iconInfo == null || JoystickInputModule.instance == null) return null;

            var config = JoystickInputModule.instance.GetInputConfigByPlayerId(playerId);
            if (config == null) return null;

            var currentMode = JoystickInputModule.GetJoystickModeByPlayerId(playerId);
            if (platformPriority == PlatformPriority.Secondary)
            {
                KeyCode keyCode = KeyCode.None;
                // The Secondary path maps the action to a keyboard key and ignores the mode and
                // joystickButton arguments.
                if (!config.GetKeyboardButton(action, ref keyCode)) return null;

                return iconInfo.GetIcon(keyCode, currentMode);
            }
            else
            {
                // A given button is used as is; None means resolve the button bound to the action
                // in the given mode.
                if (joystickButton == JoystickButton.None)
                {
                    if (!config.GetJoystickButton(action, mode, ref joystickButton)) return null;
                }

                return iconInfo.GetIcon(joystickButton, currentMode);
            }
        }

        public Sprite GetIcon(int playerId, Manager.InputKey inputKey, PlatformPriority platformPriority, bool convertToPlatform = false)
        {
            var iconInfo = platformPriority == PlatformPriority.Primary && this.currentIconsInfo != null ? this.currentIconsInfo : this.secondaryCurrentIconsInfo;
            var config = JoystickInputModule.instance.GetInputConfigByPlayerId(playerId);
            if (iconInfo == null || JoystickInputModule.instance == null || config == null) return null;

            // With convertToPlatform set, the key is first swapped through the joystick converter,
            // then looked up in the chosen icon info.
            if (convertToPlatform)
            {
                inputKey = Manager.ConvertJoystickInputToPlatformInputKey(inputKey);
            }

            var currentMode = JoystickInputModule.GetJoystickModeByPlayerId(playerId);
            return iconInfo.GetIcon(inputKey, currentMode);
        }

        public Sprite GetIcon(int playerId, string customKey, PlatformPriority platformPriority)
        {
            var iconInfo = platformPriority == PlatformPriority.Primary && this.currentIconsInfo != null ? this.currentIconsInfo : this.secondaryCurrentIconsInfo;
            if (iconInfo == null || JoystickInputModule.instance == null || JoystickInputModule.instance.GetInputConfigByPlayerId(playerId) == null) return null;

            var currentMode = JoystickInputModule.GetJoystickModeByPlayerId(playerId);
            return iconInfo.GetIcon(customKey, currentMode);
        }

        public LocalizationKey GetLocalizationKey(int playerId, string customKey, PlatformPriority platformPriority)
        {
            var iconInfo = platformPriority == PlatformPriority.Primary && this.currentIconsInfo != null ? this.currentIconsInfo : this.secondaryCurrentIconsInfo;
            // On a miss this returns a new default LocalizationKey; Manager.GetLocalizationKey
            // checks it with IsNone before retrying.
            if (iconInfo == null || JoystickInputModule.instance == null || JoystickInputModule.instance.GetInputConfigByPlayerId(playerId) == null) return new LocalizationKey();

            var currentMode = JoystickInputModule.GetJoystickModeByPlayerId(playerId);
            return iconInfo.GetLocalizationKey(customKey, currentMode);
        }

        public void OnJoystickInput(Manager.InputKey inputKey, bool pressed, Vector2 direction)
        {
            // The raw key is always raised first. Directional keys then also raise aggregate keys
            // with the same direction: Up gives Up, Move, MoveVertical; Left gives Left, Move,
            // MoveHorizontal.
            Manager.RaiseCallback(this.playerMask, inputKey, direction, pressed);

            if (inputKey == Manager.InputKey.Up || inputKey == Manager.InputKey.Down)
            {
                Manager.RaiseCallback(this.playerMask, Manager.InputKey.Move, direction, pressed);
                Manager.RaiseCallback(this.playerMask, Manager.InputKey.MoveVertical, direction, pressed);
            }
            else if (inputKey == Manager.InputKey.Left || inputKey == Manager.InputKey.Right)
            {
                Manager.RaiseCallback(this.playerMask, Manager.InputKey.Move, direction, pressed);
                Manager.RaiseCallback(this.playerMask, Manager.InputKey.MoveHorizontal, direction, pressed);
            }
            else if (inputKey == Manager.InputKey.MoveHorizontal || inputKey == Manager.InputKey.MoveVertical)
            {
                // Axis keys add only their stick's aggregate, e.g. MoveHorizontal also raises
                // Move, and RightMoveVertical also raises RightMove.
                Manager.RaiseCallback(this.playerMask, Manager.InputKey.Move, direction, pressed);
            }
            else if (inputKey == Manager.InputKey.RightMoveHorizontal || inputKey == Manager.InputKey.RightMoveVertical)
            {
                Manager.RaiseCallback(this.playerMask, Manager.InputKey.RightMove, direction, pressed);
            }
        }
    }
}
