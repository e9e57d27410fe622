/*
 * A button in the emotion picker. It loads one emotion's view prefab through a linker, enables or
 * disables itself, and forwards clicks to an action it is given. SetInfo stores the data and
 * applies it at once, or waits for the next OnShowBegin when changeOnShowBegin is set. InitIndices
 * binds a hotkey sub-component to one of four emotion actions by the button's position, and binds
 * it again whenever a joystick connects; the joystick listener is removed on hide and on deinit.
 * Pressing the hotkey asks the root EmotionsComponent, if there is one, to close.
 */
using UnityEngine;
using System;

using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Types;
using UnityEngine.UI.Windows.Components;

using UnityEngine.UI;

using MW2.Managers;
using MW2.Gameplay.Modules.Input;
using Rewired;

namespace MW2.UI.Menu.Components {

    using MW2.Database;
    using MW2.Gameplay.HUD;
    using MW2.UI.Input;

    public class EmotionComponent : ButtonComponent {

        public LinkerComponent linker;

        private EmotionView view;
        private EmotionInfo info;
        private bool disabled;
        private Action onClick;
        /// <summary>
        /// When true, SetInfo only stores its arguments and UpdateInfo runs at the next
        /// OnShowBegin.
        /// </summary>
        private bool changeOnShowBegin;

        private int index;
        private int localPlayerIdx;

        #region Overrides

        public override void OnInit() {
            base.OnInit();
            
            this.SetCallbackHover(this.OnHover);

        }

        #endregion

        #region Base Overrides

        public override void OnShowBegin()
        {
            base.OnShowBegin();

            if ( this.changeOnShowBegin == true ) {

                this.UpdateInfo();

            }

        }

        #endregion

        #region Manipulators

        private void OnHover(bool state) {

            // The view is fetched from the linker on every hover, so the hover goes to whichever
            // view the last UpdateInfo loaded.
            this.linker.Get(ref this.view);
            this.view.OnHover(state);

        }

        public void SetInfo(EmotionInfo info, bool disabled, Action onClick, bool changeOnShowBegin = false) {

            this.info       = info;
            this.disabled   = disabled;
            this.onClick    = onClick;
            this.changeOnShowBegin = changeOnShowBegin;

            if ( changeOnShowBegin == false ) {

                UpdateInfo();

            }

        }

        private void UpdateInfo() {

            // The previous instance is unloaded before the prefab is swapped, so that Get builds
            // the new emotion's view rather than returning the old one.
            this.linker.Unload();
            this.linker.prefabNoResource = this.info.GetView();
            this.linker.Get(ref this.view);

            if ( this.disabled == true ) {

                this.SetDisabled();

            } else {

                this.SetEnabled();

            }

            // The lambda reads onClick when the click happens, so a later SetInfo changes what a
            // click does without replacing this callback.
            this.SetCallback(() => {

                if (this.onClick != null) this.onClick.Invoke();

            });

        }

        #endregion

        public void InitIndices(int index, int locaPlayerIndex ) {

            this.index = index;
            this.localPlayerIdx = locaPlayerIndex;

            IniHotKey();
            // The listener stays registered until OnHideBegin or OnDeinit calls RemoveListeners.
            JoystickInputModule.onJoystickConnected.AddListener(OnJoystickConnected);
        }

        public void IniHotKey()
        {
            // A negative local player index leaves the hotkey unbound; EmotionsComponent passes -1
            // until SetLocalPLayerIndex is called.
            if ( localPlayerIdx < 0 ) return;
            
            InputHotKeyComponent hotkey = GetSubComponent<InputHotKeyComponent>();
            if (hotkey == null) return;

            hotkey.mode = Database.Input.Mode.Emotion;
            hotkey.localPlayerIndex = localPlayerIdx;
            
            // Only positions 0 to 3 pick an action. Any other index keeps whatever action the
            // hotkey already had.
            switch (index) {
                case 0 : hotkey.action = Database.Input.Action.EmotionCry; break;
                case 1 : hotkey.action = Database.Input.Action.EmotionGood; break;
                case 2 : hotkey.action = Database.Input.Action.EmotionHappy; break;
                case 3 : hotkey.action = Database.Input.Action.EmotionRage; break;
            }
            
            InputConfig m_inputConfig = JoystickInputModule.instance.GetInputConfigByPlayerId(localPlayerIdx);
            // The Emotion mode set above is replaced by the first mode the player's input config
            // lists for the chosen action.
            hotkey.mode = m_inputConfig.FindFirstModeForAction(hotkey.action);

            m_inputConfig.GetJoystickButton(hotkey.action, hotkey.mode, ref hotkey.joystickButton);

            var mode        = JoystickInputModule.GetMode(localPlayerIdx);
            var inputSource = JoystickInputModule.GetLastInputSource(localPlayerIdx);
            hotkey.UpdateIcon();
            hotkey.UpdateMode(mode, inputSource);


            EmotionsComponent emotionsComponent = GetRootComponent() as EmotionsComponent;
            if ( emotionsComponent != null)
            {
                // A hotkey press closes the whole picker through the root EmotionsComponent.
                // Without that root, no close is requested.
                hotkey.onAction.AddListener(x => emotionsComponent.InvokeClose());
            }
            
        }


        private void OnJoystickConnected(Player obj)
        {
            IniHotKey();
        }
        
        
        
        private void RemoveListeners()
        {
            JoystickInputModule.onJoystickConnected.RemoveListener(OnJoystickConnected);
        }

        public override void OnHideBegin()
        {
            RemoveListeners();
            base.OnHideBegin();
        }

        public override void OnDeinit(Action callback)
        {
            RemoveListeners();
            base.OnDeinit(callback);
        }
    }

}
