/*
 * Silences the base Process so input runs only through ProcessInput, which AdvancedEventSystem
 * calls each LateUpdate.
 */
using MW2.Gameplay.Scene;
using UnityEngine;
using UnityEngine.UI.Windows;

namespace MW2.Gameplay.Modules.Input
{
    public abstract class AdvancedWindowSystemInputModule : WindowSystemInputModule
    {
        public override void Process()
        {
            //override by blank
        }
        
        public abstract void ProcessInput();
    }
}
