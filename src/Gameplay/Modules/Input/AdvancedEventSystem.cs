/*
 * Extends Unity's EventSystem so that each LateUpdate calls ProcessInput on the
 * AdvancedWindowSystemInputModule components of its own GameObject. The list is built once in
 * Start and keeps only live, active modules, so modules added or enabled later are not included.
 */
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine;

namespace MW2.Gameplay.Modules.Input
{
    public class AdvancedEventSystem : EventSystem
    {
        private readonly List<AdvancedWindowSystemInputModule> inputModules = new List<AdvancedWindowSystemInputModule>();
        protected override void Start()
        {
            base.Start();
            RefreshModules();
        }
        
        protected void LateUpdate()
        {
            ProcessInput();
        }

        private void ProcessInput()
        {
            for (int i = 0; i < inputModules.Count; i++)
            {
                inputModules[i].ProcessInput();
            }
        }
        private void RefreshModules()
        {
            this.GetComponents(inputModules);
            // Walking backwards keeps indexes valid while removing, and the bool test also drops
            // destroyed components.
            for (int index = inputModules.Count - 1; index >= 0; --index)
            {
                if (!inputModules[index] || !inputModules[index].IsActive())
                    inputModules.RemoveAt(index);
            }
        }
    }
}
