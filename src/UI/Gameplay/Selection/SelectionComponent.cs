/*
 * Draws a selection marker that uses either sprite renderers or UI images, chosen by isRect.
 * SetColor and SetRect set its look and placement, while StartBlink pulses its alpha and
 * StartRotation spins it, both through repeating tweens on the game-time tweener. The rotation
 * phase is written back into the scene object, so a later marker can resume where this one
 * stopped. Hiding starts with Unload, which removes all three tweens and drops the object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Windows;
using MW2.Gameplay;
using MW2.Gameplay.Scene;
using UnityEngine.UI.Windows.Plugins.Flow;

namespace MW2.UI.Gameplay.Selection {
    
    public class SelectionComponent : WindowComponent {

        public CanvasGroup canvasGroup;
        public SpriteRenderer innerBlink;
        public SpriteRenderer main;

        public RectTransform rectTransform;
        public Image rectMain;
        public Image rectBlink;
        public CanvasGroup rectGroup;

        private SceneObject obj;

        public float scale = 130f;
        /// <summary>
        /// When false, the marker is the sprite variant, and SetColor, SetRect, StartBlink and
        /// StartRotation each reset the transform's scale to this value on every axis. With the
        /// default of 130 that gives a scale of (130, 130, 130).
        /// </summary>
        public bool isRect;

        /// <summary>
        /// Each pair is tinted only when both of its members are assigned.
        /// </summary>
        public void SetColor(Color color) {

            if (this.main != null && this.innerBlink != null) {
            
                this.main.color = color;
                this.innerBlink.color = color;

            }

            if (this.rectMain != null && this.rectBlink != null) {

                this.rectMain.color = color;
                this.rectBlink.color = color;

            }

            if (this.isRect == false) {

                this.rectTransform.localScale = Vector3.one * this.scale;

            }

        }

        public void SetRect(Rect rect) {

            this.rectTransform.anchoredPosition = rect.center;
            this.rectTransform.sizeDelta = rect.size;

            if (this.isRect == false) {

                this.rectTransform.localScale = Vector3.one * this.scale;

            }

        }

        /// <summary>
        /// Reads blinkDuration from the current battle, so a battle must exist. Any earlier blink
        /// tween on the same target is removed first; then alpha runs from 0 to 1 and back,
        /// repeating without end.
        /// </summary>
        public void StartBlink() {

            if (this.isRect == false) {

                this.rectTransform.localScale = Vector3.one * this.scale;

            }

            var duration = Battle.current.parameters.visual.blinkDuration;
            if (this.isRect == true) {

                global::TweenerGlobal.gameTimeInstance.removeTweens(this.rectGroup);
                global::TweenerGlobal.gameTimeInstance
                     .addTweenAlpha(this.rectGroup, duration, 0f, 1f)
                     .tag(this.rectGroup, null)
                     .reflect()
                     .repeat();

            } else {

                global::TweenerGlobal.gameTimeInstance.removeTweens(this.innerBlink);
                global::TweenerGlobal.gameTimeInstance
                     .addTweenAlpha(this.innerBlink, duration, 0f, 1f)
                     .tag(this.innerBlink, null)
                     .reflect()
                     .repeat();

            }

        }

        public override void OnHideBegin() {

            this.Unload();
            base.OnHideBegin();

        }

        /// <summary>
        /// The start angle is applied right away from the object's saved phase, then a repeating 0
        /// to 1 tween starts at that phase. Each step writes the phase back into the object and
        /// keeps a 60 degree tilt on X, setting Z to minus 360 times the phase, so a phase of 0.25
        /// gives -90 on Z. Without an object, the phase starts at 0.
        /// </summary>
        public void StartRotation(SceneObject obj) {

            if (this.isRect == false) {

                this.rectTransform.localScale = Vector3.one * this.scale;

            }
            this.obj = obj;

            if (this.rectTransform != null && this.obj != null) this.rectTransform.localEulerAngles = Vector3.Lerp(new Vector3(60f, 0f, 0f), new Vector3(60f, 0f, -360f), this.obj.selectorRotation);

            var duration = Battle.current.parameters.visual.rotatorDuration;
            var from = this.obj == null ? 0f : this.obj.selectorRotation;
            global::TweenerGlobal.gameTimeInstance.removeTweens(this.rectTransform);
            global::TweenerGlobal.gameTimeInstance
                 .addTween<RectTransform>(this.rectTransform, duration, 0f, 1f)
                 .tag(this.rectTransform, null)
                 .repeat()
                 .setValue(from)
                 .onUpdate((selector, value) => {
                     if (this.obj != null) this.obj.selectorRotation = value;
                     if (selector != null) selector.localEulerAngles = Vector3.Lerp(new Vector3(60f, 0f, 0f), new Vector3(60f, 0f, -360f), value);
                 });

        }

        public void StartRotation() {

            this.StartRotation(null);

        }

        public void Unload() {

            global::TweenerGlobal.gameTimeInstance.removeTweens(this.innerBlink);
            global::TweenerGlobal.gameTimeInstance.removeTweens(this.rectGroup);
            global::TweenerGlobal.gameTimeInstance.removeTweens(this.rectTransform);

            this.obj = null;
            
        }

    }
    
}
