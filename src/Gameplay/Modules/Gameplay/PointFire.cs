/*
 * Runs the pooled particle effects of a battle: a looping fire attached to each registered holder,
 * and one-shot despawn effects chosen by the holder's type. Init loads the sources from the
 * database and builds pools under the battle root. Unload cancels the tagged game-time tweens,
 * recycles every tracked effect and clears the pools. RegisterFire and UnregisterFire keep at most
 * one fire per holder in a dictionary. Unregistering detaches the fire and recycles it after a
 * delay so its particles can fade out, while despawn effects play after a short wait and are
 * recycled after the holder's duration.
 */
using System.Collections.Generic;
using MW2.Database;
using MW2.Database.Managers;
using UnityEngine;
using UnityEngine.Extensions;
using UnityEngine.UI.Windows;

namespace MW2.Gameplay.Modules.Gameplay {
    public class PointFire {
        private ResourceAuto _fireResource;

        private readonly Dictionary<PointFireHolder, ParticleSystem> pointFires = new Dictionary<PointFireHolder, ParticleSystem>();
        private readonly List<ParticleSystem> stoppingFires = new List<ParticleSystem>();

        private readonly object stopFireTweenerTag = new object();
        private readonly object despawnEffectsTag = new object();

        private readonly List<ParticleSystem> activeDespawnEffects = new List<ParticleSystem>();
        /// <summary>
        /// Sized by the number of effect types, so StartDespawnEffect can index it by casting the
        /// type to int; InitDespawnEffects fills it by index.
        /// </summary>
        private readonly ParticleSystem[] despawnEffects = new ParticleSystem[System.Enum.GetValues(typeof(DespawnEffectHolder.EffectType)).Length];

        private ParticleSystem firePs {
            get { return _fireResource != null ? _fireResource.GetDirectRef<ParticleSystem>() : null; }
        }

        public void Init() {
            InitFire();
            InitDespawnEffects();
        }

        private void InitFire() {
            var parent = Battle.current.GetRoot();
            // Recycles existing fires and clears the old pool before the resource is replaced, so
            // calling Init again does not leave instances from an earlier load.
            UnloadFire();
            _fireResource = DatabaseManager.GetSource(db => db.gameplayDatabaseMap.fireTrailSourceResource);
            // With no fire source in the database, RegisterFire later returns early and no fire is
            // shown.
            if (firePs == null)
                return;

            firePs.CreatePool(15, parent.transform);
        }

        private void InitDespawnEffects() {
            // This also nulls every slot, so each slot holds only what the lines below assign.
            UnloadDespawnEffects();

            var parent = Battle.current.GetRoot();
            despawnEffects[0] = DatabaseManager.GetSource(db => db.despawnHouseMainSource);
            despawnEffects[1] = DatabaseManager.GetSource(db => db.despawnHouseSmallSource);
            despawnEffects[3] = DatabaseManager.GetSource(db => db.despawnTowerSource);
            despawnEffects[2] = DatabaseManager.GetSource(db => db.despawnSmithySource);
            despawnEffects[4] = DatabaseManager.GetSource(db => db.despawnSpecialSource);

            for (var i = 0; i < despawnEffects.Length; i++)
                despawnEffects[i].CreatePool(2, parent.transform);
        }

        private void UnloadFire() {
            // Tweens are removed before the stopping fires are recycled, so their completion
            // callbacks cannot recycle the same instances again after the lists are cleared.
            global::TweenerGlobal.gameTimeInstance.removeTweens(stopFireTweenerTag);
            foreach (var pair in pointFires)
                pair.Value.Recycle();

            for (var i = 0; i < stoppingFires.Count; i++) {
                var fire = stoppingFires[i];
                fire.Recycle();
            }

            pointFires.Clear();
            stoppingFires.Clear();
            if (firePs == null)
                return;

            firePs.ClearPool();
        }

        private void UnloadDespawnEffects() {
            global::TweenerGlobal.gameTimeInstance.removeTweens(despawnEffectsTag);
            for (var i = 0; i < activeDespawnEffects.Count; i++) {
                var effect = activeDespawnEffects[i];
                effect.Stop(true);
                effect.Recycle();
            }

            activeDespawnEffects.Clear();

            for (var i = 0; i < despawnEffects.Length; i++) {
                despawnEffects[i].ClearPool();
                despawnEffects[i] = null;
            }
        }

        public void Unload() {
            UnloadFire();
            UnloadDespawnEffects();
        }

        public void RegisterFire(PointFireHolder holder) {
            if (firePs == null)
                return;
            // A repeated registration is ignored, which keeps one fire per holder.
            if (pointFires.ContainsKey(holder))
                return;

            var effect = firePs.Spawn(holder.transform.position);
            // Parenting makes the fire follow the holder, and the zero local position puts it at
            // the holder's origin.
            effect.transform.SetParent(holder.transform);
            effect.transform.localPosition = Vector3.zero;
            effect.Play(true);

            pointFires[holder] = effect;
        }

        public void UnregisterFire(PointFireHolder holder) {
            ParticleSystem effect;
            // Holders that were never registered are ignored.
            if (!pointFires.TryGetValue(holder, out effect))
                return;

            if (effect != null) {
                var parent = Battle.current.GetRoot();
                effect.Stop(true);
                var position = effect.transform.position;
                // Moving the fire under the battle root lets it keep fading after the holder is
                // disabled, and the saved world position is reapplied afterwards.
                effect.SetParent(parent.transform, true, true);
                effect.transform.position = position;
                stoppingFires.Add(effect);
                // The wait is the main duration plus the constant start delay plus one second; for
                // example, a duration of 2 and a start delay of 0.5 give 3.5 seconds of game time
                // before recycling.
                global::TweenerGlobal.gameTimeInstance.addTween(this, effect.main.duration + effect.main.startDelay.constant + 1f, 0f, 0f).
                    tag(stopFireTweenerTag).
                    onComplete(e => {
                        stoppingFires.Remove(effect);
                        effect.Recycle();
                    });
            }

            // The entry is removed even when the stored effect is null.
            pointFires.Remove(holder);
        }


        public void StartDespawnEffect(DespawnEffectHolder despawnEffectHolder) {
            var effectType = despawnEffectHolder.effectType;
            var spawnPosition = despawnEffectHolder.transform.position;
            var duration = despawnEffectHolder.duration;

            var despawnEffect = despawnEffects[(int) effectType].Spawn(spawnPosition);
            despawnEffect.transform.position = spawnPosition;
            activeDespawnEffects.Add(despawnEffect);

            // Playback starts after 0.1 s, then a second tween of the holder's duration stops and
            // recycles it; both share the tag so UnloadDespawnEffects can cancel them.
            global::TweenerGlobal.gameTimeInstance.addTween(despawnEffect, 0.1f, 0f, 0f)
                .tag(despawnEffectsTag)
                .onComplete(eff => {
                    eff.Play(true);
                    global::TweenerGlobal.gameTimeInstance.addTween(eff, duration, 0f, 0f).tag(despawnEffectsTag)
                        .onComplete(e => {
                            e.Stop(true);
                            activeDespawnEffects.Remove(e);
                            e.Recycle();
                        });
                });
        }
    }
}
