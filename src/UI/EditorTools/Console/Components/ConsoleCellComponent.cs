/*
 * Button cell in the editor console's line list. Clicking a reusable cell sends its text back to
 * the console screen. With Control or Command held, the text replaces the input; otherwise it is
 * added as a new command line. Non-reusable cells have their button disabled and ignore clicks.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Modules;

namespace MW2.UI.EditorTools.Console.Components {
    using Input = UnityEngine.Input;
    public class ConsoleCellComponent : WindowComponent {

        public ButtonComponent buttonComponent;

        private bool reusable = false;
        private ConsoleScreen screen;

        public override void OnInit() {
            
            base.OnInit();
            // Routes the button click to OnClick. A later SetCallback call replaces this routing.
            this.SetCallback(() => { this.OnClick(); });
            
        }

        public void SetScreen(ConsoleScreen screen) {
            
            this.screen = screen;
            
        }

        /// <summary>
        /// Reusability also sets the button's enabled state, so non-reusable lines cannot be
        /// clicked.
        /// </summary>
        public void SetReusable(bool state) {
            
            this.reusable = state;
            this.buttonComponent.SetEnabledState(this.reusable);
            
        }

        public void SetText(string text) {
            
            this.buttonComponent.SetText(text);
            
        }

        public void SetCallback(System.Action onAction) {
            
            this.buttonComponent.SetCallback(onAction);
            
        }

        public void OnClick() {
            
            if (this.reusable == true) {
                
                var text = this.buttonComponent.GetText();

                if (Input.GetKey(KeyCode.LeftControl) == true ||
                    Input.GetKey(KeyCode.RightControl) == true ||
                    Input.GetKey(KeyCode.LeftCommand) == true ||
                    Input.GetKey(KeyCode.RightCommand) == true) {
                    
                    // The screen must have been set through SetScreen before any click reaches
                    // this point.
                    this.screen.SetInputText(text);
                    
                } else {
                    
                    this.screen.AddLineCmd(text);
                    
                }
                
            }

        }
        
    }

}
