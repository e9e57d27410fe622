/*
 * Plays groups of particle systems chosen by level, each group after its own delay, and reports
 * through a callback once the systems started by that call have run their duration. StartEffect
 * schedules delayed groups on the game-time tweener, tagged with the group, and gives each playing
 * system a duration tween tagged with the system itself. Stop uses both tags to drop pending
 * tweens while stopping and hiding the systems of every group, whatever their level.
 */
namespace MW2.Gameplay.Scene.Components
{
    using System;
    using UnityEngine;

    public class DespawnVisualEffects : MonoBehaviour
    {
        /// <summary>
        /// One group: seconds to wait before starting, the systems it plays, the level that
        /// StartEffect must be asked for, and seconds each system plays before it is stopped and
        /// hidden.
        /// </summary>
        [Serializable]
        public class EffectInfo
        {
            public float delay;
            public ParticleSystem[] effetcs;
            public int level = 1;
            public float duration = 1f;
        }

        public EffectInfo[] effectInfos;

        /// <summary>
        /// If no group matches the level, or the matching groups hold no systems, effectsCount
        /// never gets a decrement, so the callback is never invoked.
        /// </summary>
        public void StartEffect(int level, System.Action<DespawnVisualEffects> callback)
        {
            var effectsCount = 0;
            for (int i = 0; i < this.effectInfos.Length; ++i)
            {
                var info = this.effectInfos[i];
                if (info.level != level) continue;

                // Every matching group counts from the start, so the callback fires once, after
                // the last of them completes.
                effectsCount += info.effetcs.Length;
                // info is declared inside the loop, so each closure keeps its own group, while
                // effectsCount is one local shared by every closure of this call.
                System.Action startEffect = () => {
                    for (var j = 0; j < info.effetcs.Length; ++j)
                    {
                        var effect = info.effetcs[j];
                        effect.gameObject.SetActive(true);
                        effect.Play();
                        void OnComplete(ParticleSystem ps)
                        {
                            // A destroyed ParticleSystem compares equal to null in Unity; the
                            // counter is still decremented so the callback can fire.
                            if (ps != null)
                            {
                                ps.Stop(true);
                                ps.gameObject.SetActive(false);
                            }

                            --effectsCount;
                            if (effectsCount <= 0 && callback != null) callback(this);
                        }
                        // The tween runs 0 to 1 over info.duration only as a timer, and its tag
                        // lets Stop remove it by system.
                        global::TweenerGlobal.gameTimeInstance.addTween<ParticleSystem>(effect, info.duration, 0f, 1f).tag(effect).onComplete(OnComplete);

                    }
                };
                
                
                if (info.delay > 0f)
                {
                    global::TweenerGlobal.gameTimeInstance
                        .addTween<EffectInfo>(info, info.delay, 0f, 1f)
                        .tag(info)
                        .onComplete((e) => {
                            startEffect();
                        });
                }
                else
                {
                    startEffect();
                }
            }
        }

        /// <summary>
        /// Covers all groups regardless of level, and removes both the per-system duration tweens
        /// and the per-group delay tweens.
        /// </summary>
        public void Stop()
        {
            for (int i = 0; i < effectInfos.Length; ++i)
            {
                var info = effectInfos[i];
                for (int j = 0; j < info.effetcs.Length; j++)
                {
                    var effect = info.effetcs[j];
                    effect.Stop(true);
                    effect.gameObject.SetActive(false);
                    global::TweenerGlobal.gameTimeInstance.removeTweens(effect);
                }

                global::TweenerGlobal.gameTimeInstance.removeTweens(info);
            }
        }
    }
}
