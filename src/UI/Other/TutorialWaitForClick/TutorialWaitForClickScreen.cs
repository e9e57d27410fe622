/*
 * Tutorial screen that highlights one element. OnParametersPass stores the element and iteration
 * index, OnInit resolves the WaitForClickComponent from the layout, and OnShowBegin forwards both
 * to it. Parameters must arrive before the window shows; with no element, the component is left
 * unset.
 */
namespace MW2.UI.Other.TutorialWaitForClick
{
    using MW2.Database;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI.Windows;
    using MW2.UI.Other.TutorialWaitForClick.Components;
    using UnityEngine.UI.Windows.Components;
    using Rect = UnityEngine.Rect;

    public class TutorialWaitForClickScreen : TutorialWaitForClickScreenBase, IWaitForClickOnElementWindow
    {
        
        private WaitForClickComponent waitForClickComponent;
        private IInteractableComponent component;
        private int iterationIndex;
        
        void IWaitForClickOnElementWindow.OnParametersPass(IInteractableComponent component, object iterationIndex)
        {
            this.component = component;
            // The index arrives as object and is unboxed, so it must be a boxed int or the cast
            // throws.
            this.iterationIndex = (int)iterationIndex;
        }

        public override void OnInit()
        {
            base.OnInit();
            
            this.GetLayoutComponent(out this.waitForClickComponent);
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();
            if (this.component != null)
            {
               this.waitForClickComponent.SetInfo(this.component, this.iterationIndex);   
            }
        }
    }
}
