/*
 * Frames a tutorial target with a mask. SetInfo binds hudItem to the target's RectTransform across
 * both windows' cameras, stores a mask size, and starts the animator with the iteration index.
 * Each LateUpdate then rebuilds the mask rect at hudItem's local position with that size, so
 * SetInfo must run first or the size stays zero.
 */
using ME;
using MW2.Database;
using MW2.UI.Menu.ProfilePopup;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.UI.Windows.Components;
using Image = UnityEngine.UI.Image;

namespace MW2.UI.Other.TutorialWaitForClick.Components
{
    using UnityEngine.UI.Windows;
    using MW2.Menu;
    using MW2.Menu.Components;

    public class WaitForClickComponent : ImageComponent
    {

        public RawImageMask imageMask;

        public HUDItem hudItem;

        public Animator animator;
        public string animatorTriggerName;
        public string animatorIterationIndexName;
        
        private Vector2 size;
    
        public void SetInfo(IInteractableComponent component, int iterationIndex)
        {
            var targetRectTransform = component.GetRectTransform();
            var graphic = component.GetRectTransform().GetComponentInChildren<Graphic>();
            this.hudItem.InitHUD(targetRectTransform, this.GetWindow().workCamera, component.GetWindow().workCamera);
            // Three sizeDeltas are summed: target, parent and the first child Graphic. For
            // example, 100x40 + 0x0 + 20x10 gives 120x50.
            var size = targetRectTransform.sizeDelta + (targetRectTransform.parent as RectTransform).sizeDelta + graphic.rectTransform.sizeDelta;
            this.size = size;
            this.animator.SetInteger(this.animatorIterationIndexName, iterationIndex);
            this.animator.SetTrigger(this.animatorTriggerName);
            
        }

        public void LateUpdate()
        {
            this.imageMask.rect = new Rect(this.hudItem.transform.localPosition, this.size);
        }
    }
}
