/*
 * Stops targeted players from gaining skill energy while the modifier is active, and plays a
 * screen freeze effect. OnLoad loads the enemy and ally effect resources one after the other and
 * keeps one inactive instance of each. OnLoadLate then releases the resource references, and the
 * instances stay until OnUnload destroys them. The nested Modificator turns off energy collecting
 * for each player in Use, starts the effect and counts it down in AdvanceTick from the info's
 * effectDuration. In OnDeactivate it restores collecting only for players that hold no other
 * instance of this modifier.
 */
using System;
using ME;
using MW2.Database.Skills;
using MW2.Gameplay;
using MW2.Gameplay.Modules.VisualEffects;
using UnityEngine;
using UnityEngine.Extensions;
using UnityEngine.UI.Windows;

namespace MW2.Database.EnergySkills.Modificators {
    public class PlayersFreezeMana : SkillUnitsModificatorInfoBase, ILoadableObject, ILoadableResource, IResourceReference, IModifiableEffectDuration {
        /// <summary>
        /// Loaded first in OnLoad, so its callback sees index 1 and fills freezeEffectViewEnemy;
        /// the view built from it is the one played outside replays.
        /// </summary>
        [ResourceParameters]
        public ResourceAuto freezeEffectResourceEnemy;

        /// <summary>
        /// Loaded second (index 2) into freezeEffectViewAlly; its view is the one played during a
        /// replay.
        /// </summary>
        [ResourceParameters]
        public ResourceAuto freezeEffectResourceAlly;

        public SkillVisualEffect freezeEffectViewEnemy { get; private set; }
        public SkillVisualEffect freezeEffectViewAlly { get; private set; }
        /// <summary>
        /// Seconds the screen effect stays up; effectDuration reads and writes it, while the From
        /// and To properties only read it.
        /// </summary>
        public float screenEffectDuration;
        /// <summary>
        /// Holds the resource whose load is in progress so GetResource can report it; it is set
        /// before each load and reset to null in both the success and the failure callback.
        /// </summary>
        [NonSerialized]
        private ResourceAuto tempResource;

        public override ModificatorBase Create() {
            return new Modificator(this);
        }

        public override void OnLoad(Action callback) {
            // r wraps base.OnLoad so the caller's callback goes through the base class; the two
            // resources are handed to CallInSequence in the order enemy, ally, and the lambda
            // counts them in index.
            Action r = () => base.OnLoad(callback);
            var index = 0;
            Utilities.CallInSequence(r, true, (item, c) => {
                this.tempResource = item;
                ++index;
                WindowSystemResources.LoadRefCounter(this,
                                                     delegate(SkillVisualEffect asset) {
                                                         // index is read when the asset arrives, not when its
                                                         // load starts, so it names the right slot only if
                                                         // each load invokes c before the next item begins.
                                                         switch (index) {
                                                             case 1:
                                                             {
                                                                 // Skipping an existing view keeps a repeated OnLoad
                                                                 // from creating a second copy; the new copy is
                                                                 // deactivated so it serves only as the source for
                                                                 // pools.
                                                                 if (this.freezeEffectViewEnemy == null) {
                                                                     this.freezeEffectViewEnemy = Instantiator.Instantiate(asset, true);
                                                                     this.freezeEffectViewEnemy.gameObject.SetActive(false);
                                                                 }

                                                                 break;
                                                             }
                                                             case 2:
                                                             {
                                                                 if (this.freezeEffectViewAlly == null) {
                                                                     this.freezeEffectViewAlly = Instantiator.Instantiate(asset, true);
                                                                     this.freezeEffectViewAlly.gameObject.SetActive(false);
                                                                 }

                                                                 break;
                                                             }
                                                         }

                                                         this.tempResource = null;
                                                         if (c != null) c.Invoke();
                                                     },
                                                     () => {
                                                         this.tempResource = null;
                                                         if (c != null) c.Invoke();
                                                     });
            }, this.freezeEffectResourceEnemy, this.freezeEffectResourceAlly);
        }

        private static void DestroyEffect(SkillVisualEffect effectView) {
            if (effectView == null) return;
            effectView.ClearPool();
            Instantiator.Destroy(effectView);
        }

        /// <summary>
        /// Clears each view's pool before destroying it, then nulls the fields so a later OnLoad
        /// builds fresh copies.
        /// </summary>
        public override void OnUnload() {
            base.OnUnload();
            DestroyEffect(this.freezeEffectViewEnemy);
            DestroyEffect(this.freezeEffectViewAlly);
            this.freezeEffectViewEnemy = null;
            this.freezeEffectViewAlly = null;
        }

        public override void OnLoadLate() {
            base.OnLoadLate();
            // Releases the resource references once loading has finished; the instances made in
            // OnLoad are kept.
            WindowSystemResources.Unload(this, this.freezeEffectResourceEnemy);
            WindowSystemResources.Unload(this, this.freezeEffectResourceAlly);
        }

        public void Validate() { }

        public ResourceBase GetResource() {
            return this.tempResource;
        }

        public class Modificator : PlayersModificatorBase {
            private readonly PlayersFreezeMana info;
            private float effectTimer;

            public Modificator(PlayersFreezeMana info) : base(info) {
                this.info = info;
                // Copied once at creation, so later changes to effectDuration do not reach an
                // existing modifier.
                this.effectTimer = info.effectDuration;
            }

            public override ModificatorBase Clone() {
                var item = base.Clone() as Modificator;
                if (item == null) return null;
                // Carries over the remaining effect time, so a clone stops its effect on the same
                // tick as the original.
                item.effectTimer = this.effectTimer;
                return item;
            }

            protected override bool Use() {
                if (base.Use() == false) return false;

                for (var i = 0; i < this.players.Count; i++) {
                    var player = this.players[i];
                    // Set on every targeted player and cleared again only in OnDeactivate.
                    player.disableSkillEnergyCollecting = true;

                    // Only the local human player's HUD shows the frozen state.
                    if (player.isLocalNotBot) {
                        Battle.current.GetRoot().hudScreen.SetFreezeState(true);
                    }
                }

                this.StartFreezeEffect();
                return true;
            }

            private void UpdateEffectTimer(float deltaTime) {
                // A timer at or below zero means the effect was already stopped, so
                // StopVisualEffect runs once: with a duration of 3 and ticks of 1 the timer falls
                // to 2, 1, 0 and the effect stops on the third tick.
                if (this.effectTimer <= 0f) return;
                this.effectTimer -= deltaTime;
                if (this.effectTimer <= 0f) {
                    this.StopVisualEffect();
                }
            }

            public override void AdvanceTick(float deltaTime) {
                base.AdvanceTick(deltaTime);
                this.UpdateEffectTimer(deltaTime);
            }

            private void StartFreezeEffect() {
                var isReplay = Battle.current.HasMode(Battle.Mode.Replay);
                // Outside a replay nothing is shown when the local human player cast the skill;
                // StopVisualEffect uses the same test, so the two calls stay paired.
                if (isReplay == false && this.owner.isLocalNotBot == true) return;

                // Replays use the ally view; live games use the enemy view, and by the test above
                // they reach here only when the caster is not the local human player.
                var effectPrefab = isReplay == false ? this.info.freezeEffectViewEnemy : this.info.freezeEffectViewAlly;

                var effectOwnerTransform = Battle.current.GetRoot().GetWindow().transform;
                // A single pooled copy is made under the battle window's transform before the
                // effect starts.
                effectPrefab.CreatePool(1, effectOwnerTransform);

                var vfx = Battle.current.visualEffects;
                vfx.StartVisualEffect(this, effectPrefab, Vector2.zero,
                                      -1f);
            }

            private void StopVisualEffect() {
                var isReplay = Battle.current.HasMode(Battle.Mode.Replay);
                if (isReplay == false && this.owner.isLocalNotBot == true) return;

                var vfx = Battle.current.visualEffects;
                vfx.StopVisualEffects(this, null);
            }

            public override bool OnDeactivate() {
                for (var i = 0; i < this.players.Count; i++) {
                    var player = this.players[i];
                    // Other freeze instances on the same player keep energy collection off. This
                    // one is excluded because base.OnDeactivate, which removes it from the player,
                    // runs only after the loop.
                    var has = player.ContainsModificator<PlayersFreezeMana.Modificator>(x => x != this);
                    if (has == false) {
                        player.disableSkillEnergyCollecting = false;
                        Battle.current.GetRoot().hudScreen.SetFreezeState(false);
                    }
                }
                return base.OnDeactivate();
            }

        }

        public float effectDuration {
            get { return this.screenEffectDuration; }
            set { this.screenEffectDuration = value; }
        }

        /// <summary>
        /// The From and To values mirror screenEffectDuration and ignore writes.
        /// </summary>
        public float effectDurationFromValue {
            get { return this.screenEffectDuration; }
            set { }
        }

        public float effectDurationToValue {
            get { return this.screenEffectDuration; }
            set { }
        }

    }
}
