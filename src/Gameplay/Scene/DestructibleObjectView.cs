/*
 * Plays a destructible object's hp animation and its particle effects for hits and for hp crossing
 * thresholds. Effects are spawned from pools, listed in effectInstances and recycled by game-time
 * tweens once their lifetime ends. OnUnload cancels the tagged tweens, recycles whatever is still
 * listed and clears both pools.
 */
namespace MW2.Gameplay.Scene {

    using System.Collections.Generic;
    using UnityEngine.Extensions;
    using ME;
    using Database;
    using UnityEngine;

    public class DestructibleObjectView : DatabaseMonoItem<DestructibleObjectView> {
        public static string HP = "hp";

        public Animator animator;
        public ParticleSystemCached bulletEffect;
        /// <summary>
        /// Hp thresholds. Falling across one of them shows the downgrade effect.
        /// </summary>
        public List<float> downgradeValue = new List<float>();
        public ParticleSystemCached downgradeEffect;

        public void RefreshHp(float hp) {
            if (this.animator == null) return;
            // Hp is truncated for the integer parameter, so 12.9 sets 12.
            this.animator.SetInteger(HP, (int) hp);
        }

        private readonly List<ParticleSystemCached> effectInstances = new List<ParticleSystemCached>();
        private readonly object bulletEffectTag = new object();
        public void ShowBulletEffect(Vector2 position) {
            if (this.bulletEffect == null) return;
            
            this.bulletEffect.CreatePool(5);
            
            var t = (Vector2) this.transform.position;
            var offset = t - position;

            var inst = this.bulletEffect.Spawn(position);
            inst.transform.localPosition = offset;
            inst.Play();
            var lifeTime = inst.startLifeTime;
            this.effectInstances.Add(inst);
                
            // A 0-to-1 tween lasting the particle start lifetime works as a timer. On completion
            // it drops the instance from the list and recycles it.
            TweenerGlobal.gameTimeInstance.addTween(inst, lifeTime, 0f, 1f)
                         .tag(this.bulletEffectTag)
                         .onComplete((obj) => {
                             
                             this.effectInstances.Remove(obj);
                             obj.Recycle();
                             
                         });
        }

        public void OnHpChanged(float prevHp, float currentHp) {
            
            for (var i = 0; i < this.downgradeValue.Count; ++i) {
                var value = this.downgradeValue[i];
                // A threshold counts when the new hp is at or below it and the old hp was above
                // it. With a threshold of 50, a drop from 60 to 50 triggers the effect but 50 to
                // 40 does not. Only one effect plays per call, even if several thresholds are
                // crossed.
                if (value >= currentHp && value < prevHp) {
                    this.ShowDowngradeEffect();
                    break;
                }
            }
            
        }

        private readonly object downgradeEffectTag = new object();
        public void ShowDowngradeEffect() {
            if (this.downgradeEffect == null) return;
            
            this.downgradeEffect.CreatePool(1);
            
            var inst = this.downgradeEffect.Spawn();
            inst.transform.localPosition = this.downgradeEffect.transform.localPosition;
            var lifeTime = inst.startLifeTime;
            // The effect stops emitting after the start lifetime and is recycled after lifetime
            // plus duration.
            var lifeTimeTotal = lifeTime + inst.duration;
            inst.Play();
            this.effectInstances.Add(inst);
                
            TweenerGlobal.gameTimeInstance.addTween(inst, lifeTime, 0f, 1f)
                         .onComplete(obj => obj.Stop());

            // Only this tween and the bullet tween carry tags, so only they are cancelled by
            // OnUnload.
            TweenerGlobal.gameTimeInstance.addTween(inst, lifeTimeTotal, 0f, 1f)
                         .tag(this.downgradeEffectTag)
                         .onComplete((obj) => {
                             
                             obj.Recycle();
                             this.effectInstances.Remove(obj);
                             
                         });
        }

        public void OnUnload() {
            
            this.downgradeEffect.ClearPool();
            // Cancelling before recycling keeps completion callbacks from recycling an instance a
            // second time.
            TweenerGlobal.gameTimeInstance.removeTweens(this.bulletEffectTag);
            TweenerGlobal.gameTimeInstance.removeTweens(this.downgradeEffectTag);
            for (int i = 0; i < this.effectInstances.Count; ++i) {
                this.effectInstances[i].Recycle();
            }
            this.effectInstances.Clear();
            this.bulletEffect.ClearPool();
        }
    }

}
