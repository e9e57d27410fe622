/*
 * Plays a movie resource fullscreen and closes when playback ends or loading fails. If skipOnPress
 * is set, any pointer or joystick press also closes it. The caller passes Parameters and an
 * onClose action before showing; OnShowBegin loads the movie, mutes window audio and plays it.
 * Every close path checks the closed flag, so closing runs once per show. Closing unmutes audio,
 * waits half a second of unscaled time, then invokes onClose and hides. Input listeners are
 * attached at show end and removed at hide begin.
 */
namespace MW2.UI.Other.FullscreenVideo {

    using UnityEngine;
    using ME;
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Modules;

    public class FullscreenVideoScreen : FullscreenVideoScreenBase {

        public UnityEngine.UI.Windows.Plugins.Localization.LocalizationKey keyCloseLabel;
        
        private Parameters videoParameters;
        private System.Action onClose;
        private UnityEngine.UI.Windows.Components.ImageComponent image;
        private bool closed;

        public void OnParametersPass(Parameters parameters, System.Action onClose) {

            this.onClose = onClose;
            this.videoParameters = parameters;

        }
        
        public override void OnInit() {

            base.OnInit();

            this.GetLayoutComponent(out this.image);

        }

        public override void OnDeinit(System.Action callback) {

            base.OnDeinit(callback);

            // Drops the caller's action so the deinitialised window keeps no reference to it.
            this.onClose = null;
            
        }

        public override void OnShowBegin() {
            
            base.OnShowBegin();

            // Reset on every show so a reused window can close again.
            this.closed = false;

            if (this.videoParameters.resource.IsLoadable(true) == true) {
                
                this.videoParameters.resource.controlType = ResourceBase.ControlType.Hide;
                this.image.SetMovieTexture(this.videoParameters.resource, () => {

                    // Audio is muted only once the movie texture is ready; Close_INTERNAL unmutes
                    // it on every close path.
                    WindowSystem.AudioMute();
                    this.image.Play(false, () => {
                        
                        this.Close();
                        
                    });

                }, onFailed: () => {
                    
                    this.CloseOnFailure();
                    
                });

            } else {

                this.CloseOnFailure();

            }

        }

        public override void OnShowEnd() {
            
            base.OnShowEnd();
            
            UnityEngine.UI.Windows.WindowSystemInput.onAnyPointerDown.AddListener(this.OnKeyDown);
            MW2.Gameplay.Modules.Input.JoystickInputModule.onAnyKeyPressed.AddListener(this.OnKeyDown);

        }

        public override void OnHideBegin() {
            
            base.OnHideBegin();
            
            UnityEngine.UI.Windows.WindowSystemInput.onAnyPointerDown.RemoveListener(this.OnKeyDown);
            MW2.Gameplay.Modules.Input.JoystickInputModule.onAnyKeyPressed.RemoveListener(this.OnKeyDown);

        }

        public void OnKeyDown() {

            if (this.videoParameters.skipOnPress == true) this.Close();

        }

        public void Close() {

            if (this.closed == true) return;
            // A press or playback end before the window is active and fully shown is ignored. For
            // example, a skip tap during the show animation does nothing, unlike CloseOnFailure,
            // which closes regardless of state.
            if (this.GetActiveState() != ActiveState.Active || this.GetState() != WindowObjectState.Shown) return;
            
            this.closed = true;
            this.Close_INTERNAL();

        }

        /// <summary>
        /// Closes once per show even while the window is still opening, used when the movie cannot play.
        /// </summary>
        private void CloseOnFailure() {

            if (this.closed == true) return;

            this.closed = true;
            this.Close_INTERNAL();

        }

        public void Close_INTERNAL() {
            
            WindowSystem.AudioUnmute();
            Coroutines.Run(this.Close_YIELD());
            
        }

        private System.Collections.Generic.IEnumerator<byte> Close_YIELD() {

            // Waits 0.5 seconds of unscaledDeltaTime, so the delay still elapses when the game's
            // time scale is zero.
            var time = 0.5f;
            var timer = 0f;
            while (timer < time) {
                
                timer += Time.unscaledDeltaTime;
                yield return 0;
                
            }

            // onClose runs before Hide and may be null, as it is after OnDeinit.
            if (this.onClose != null) this.onClose.Invoke();
            this.Hide();

        }
        
    }

}
