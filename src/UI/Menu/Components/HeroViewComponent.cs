/*
 * Shows a hero sprite on a platform and animates both in and out through two dissolve effects that
 * one tween drives together. Appear tweens the dissolve amount from its current value to 0, and
 * Dissolve tweens it to 1. Both first remove the tweens tagged with this component, so a new
 * transition cancels the running one. The optional callback fires both when a tween completes and
 * when it is cancelled.
 */
using UnityEngine;

using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Types;
using UnityEngine.UI.Windows.Components;

using UnityEngine.UI;


namespace MW2.UI.Menu.Components {
    public class HeroViewComponent : WindowComponent {

        public SpriteColorFX.SpriteColorDissolve heroDissolve;
        public SpriteColorFX.SpriteColorDissolve platformDissolve;
        public Image hero;
        public Image platform;
        public float dissolveDuration = 1f;

        public void SetInfo(Database.HeroInfo heroInfo) {

            // With no hero, the amount jumps straight to 0, the same end value Appear tweens to,
            // and the current sprite is kept.
            if (heroInfo == null) {
                
                this.heroDissolve.dissolveAmount = 0f;
                this.platformDissolve.dissolveAmount = 0f;

            } else {
                
                this.hero.sprite = heroInfo.GetIcon(Database.IconSize.Large);

                // The amount is reset to 1 so that Appear runs the full transition from the
                // dissolved end.
                this.heroDissolve.dissolveAmount = 1f;
                this.platformDissolve.dissolveAmount = 1f;
                this.Appear(null);

            }

        }

        public override void OnShowBegin() {

            base.OnShowBegin();
            
            this.heroDissolve.dissolveAmount = 1f;
            this.platformDissolve.dissolveAmount = 1f;
            this.Appear(() => {}, this.dissolveDuration * 0.5f);

        }

        public override void OnHideBegin() {

            var changed = false;
            // changed is always false here, so the factor is half of dissolveDuration. For
            // example, dissolveDuration 1 gives factor 0.5, and Dissolve then runs for 1 × 0.5 =
            // 0.5.
            this.Dissolve(() => {}, durationFactor: changed == false ? this.dissolveDuration * 0.5f : 0f);

        }

        public void Appear(System.Action callback, float durationFactor = 1f) {

            TweenerGlobal.instance.removeTweens(this);
            // The tween runs for dissolveDuration from the current amount to 0. It is tagged with
            // this component so the next removeTweens call can cancel it.
            TweenerGlobal.instance.addTween(this, this.dissolveDuration, this.heroDissolve.dissolveAmount, 0f).tag(this).onUpdate((obj, value) => {

                this.heroDissolve.dissolveAmount = value;
                this.platformDissolve.dissolveAmount = value;
                
            })
            .onComplete(() => {
                
                if (callback != null) callback();
                
            }).onCancel((obj) => {
                
                if (callback != null) callback();
                
            });

        }

        public void Dissolve(System.Action callback, float durationFactor = 1f) {

            TweenerGlobal.instance.removeTweens(this);
            // The duration scales by durationFactor: dissolveDuration 2 with factor 0.5 tweens to
            // 1 over 1.
            TweenerGlobal.instance.addTween(this, this.dissolveDuration * durationFactor, this.heroDissolve.dissolveAmount, 1f).tag(this).onUpdate((obj, value) => {

                this.heroDissolve.dissolveAmount = value;
                this.platformDissolve.dissolveAmount = value;

            })
            .onComplete(() => {
                
                if (callback != null) callback();
                
            }).onCancel((obj) => {
                
                if (callback != null) callback();
                
            });

        }

    }

}
