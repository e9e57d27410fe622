/*
 * A four-step percentage picker (25, 50, 75, 100) that keeps the last chosen value for each
 * player. SetValue snaps a normalized value up to a step and delegates to that step's Select
 * method. Each Select method redraws the shared images, disables that step's button and raises
 * onProgressChanged with the player index and the step value. The picker also takes over
 * mode-change handling for its hotkey sub-components and forwards each change with the player
 * index set.
 */
namespace MW2.UI.Gameplay.HUD {
    using System.Linq;
    using MW2.Database.Input;
    using MW2.Managers.Input;
    using MW2.UI.Input;
    using UI = UnityEngine.UI.Windows;
    using UIC = UnityEngine.UI.Windows.Components;

    public class PercentChooser : UI.WindowComponent {

        public class OnProgressChanged : ME.Events.SimpleEvent<int, float> {

        }

        public UnityEngine.UI.ButtonExtended[] buttons;
        public UIC.ImageComponent[] imagesSelected;
        public UIC.ImageComponent[] imagesNotSelected;

        /// <summary>
        /// One slot per player index 0 to 3; -1 means nothing chosen yet, so the first SetValue
        /// always differs and fires.
        /// </summary>
        private readonly float[] currentValue = Enumerable.ToArray(Enumerable.Repeat(-1f, 4));

        public OnProgressChanged onProgressChanged = new OnProgressChanged();

        public override void OnInit() {
            
            base.OnInit();

            // Sub-components stop listening themselves, so they react only through OnModeChanged,
            // which also sets their player index.
            Manager.onModeChanged.AddListener(this.OnModeChanged);

            var subInputComponents = this.GetSubComponents().OfType<InputHotKeyComponent>().ToArray();
            foreach (var subInputComponent in subInputComponents) {

                subInputComponent.RemoveListenerForModeChangedEvent();

            }

        }

        /// <summary>
        /// Unsubscribes from the static manager event before base teardown.
        /// </summary>
        public override void OnDeinit(System.Action callback) {

            Manager.onModeChanged.RemoveListener(this.OnModeChanged);

            base.OnDeinit(callback);

        }

        private void OnModeChanged(int playerIndex, Mode mode, InputSource inputSource) {

            var subInputComponents = this.GetSubComponents().OfType<InputHotKeyComponent>().ToArray();
            for (int i = 0; i < subInputComponents.Length; ++i) {
                subInputComponents[i].localPlayerIndex = playerIndex;
                subInputComponents[i].OnModeChanged(playerIndex, mode, inputSource);
            }

        }

        public void SetCallback(System.Action<int, float> callback) {
            
            this.onProgressChanged.AddListener(callback);

        }

        /// <summary>
        /// Returns -1 until a step has been chosen for this player.
        /// </summary>
        public float GetValueNormalized(int playerIndex) {
            
            return this.currentValue[playerIndex];

        }

        public void SetValue(int playerIndex, float value, bool immediately = false) {

            // Exact float comparison: SetValue(0.3) stores 0.5, so calling SetValue(0.3) again
            // re-selects 50 and fires the event again.
            if (this.currentValue[playerIndex] == value) return;

            // Truncation sets the step boundaries: 0.259 gives 25 and the 25 step, 0.26 gives 26
            // and the 50 step, values below 0 pick 25 and above 1 pick 100.
            var val = (int)(value * 100f);
            if (val <= 25) {

                this.Select25(playerIndex);

            } else if (val <= 50) {

                this.Select50(playerIndex);


            } else if (val <= 75) {

                this.Select75(playerIndex);

            } else {
                
                this.Select100(playerIndex);

            }

        }

        /// <summary>
        /// The first tillIndex positions show their selected image and the rest show their
        /// unselected image; with 2, indices 0 and 1 are selected.
        /// </summary>
        private void Select_INTERNAL(int tillIndex) {

            for (int i = 0; i < this.imagesNotSelected.Length; ++i) {
                
                if (i < tillIndex) {
                    
                    this.imagesNotSelected[i].Hide();

                } else {

                    this.imagesNotSelected[i].Show();

                }

            }

            for (int i = 0; i < this.imagesSelected.Length; ++i) {
                
                if (i < tillIndex) {
                    
                    this.imagesSelected[i].Show();

                } else {
                    
                    this.imagesSelected[i].Hide();

                }

            }

        }

        /// <summary>
        /// The buttons and images are shared, so choosing a step for one player changes the visuals
        /// for every player.
        /// </summary>
        public void Select25(int playerIndex) {

            this.Select_INTERNAL(1);

            for (int i = 0; i < this.buttons.Length; ++i) {
                
                this.buttons[i].interactable = true;

            }

            this.buttons[0].interactable = false;

            // The value is stored before listeners run, so GetValueNormalized inside a listener
            // already returns 0.25.
            this.onProgressChanged.Invoke(playerIndex, this.currentValue[playerIndex] = 0.25f);

        }

        public void Select50(int playerIndex) {

            this.Select_INTERNAL(2);
            
            for (int i = 0; i < this.buttons.Length; ++i) {
                
                this.buttons[i].interactable = true;

            }

            this.buttons[1].interactable = false;

            this.onProgressChanged.Invoke(playerIndex, this.currentValue[playerIndex] = 0.5f);

        }

        public void Select75(int playerIndex) {

            this.Select_INTERNAL(3);
            
            for (int i = 0; i < this.buttons.Length; ++i) {
                
                this.buttons[i].interactable = true;

            }

            this.buttons[2].interactable = false;

            this.onProgressChanged.Invoke(playerIndex, this.currentValue[playerIndex] = 0.75f);

        }

        public void Select100(int playerIndex) {

            this.Select_INTERNAL(4);

            for (int i = 0; i < this.buttons.Length; ++i) {
                
                this.buttons[i].interactable = true;

            }

            // Needs at least four buttons; each Select method disables only its own step's button.
            this.buttons[3].interactable = false;

            this.onProgressChanged.Invoke(playerIndex, this.currentValue[playerIndex] = 1f);

        }

    }

}
