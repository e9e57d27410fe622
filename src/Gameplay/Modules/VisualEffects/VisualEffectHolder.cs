/*
 * Pairs a Values record describing a skill visual effect with the live SkillVisualEffect spawned
 * from it. Spawning is deferred: unless created as instant, the first Update calls RestoreEffect,
 * which spawns once or marks the record dead if it was deactivated or ran past its tick limit.
 * AdvanceTick accumulates duration, retries a pending fadeout, syncs position, and derives isDead
 * from the live object. When the effect first dies, it removes the record from the module's
 * holderValues. Die and Fadeout end the effect early, and Fadeout waits until the source's
 * minDuration has passed.
 */
namespace MW2.Gameplay.Modules.VisualEffects {
    using Assets.Scripts.ProfilerTools;
    using MW2.Database;
    using MW2.Database.EnergySkills;
    using MW2.Database.Skills;
    using MW2.Extensions;
    using UnityEngine;
    using UnityEngine.Extensions;

    public class VisualEffectHolder {
        public readonly Values values;
        /// <summary>
        /// A spawn is pending while this is true. It is cleared by assigning an effect, by the
        /// first Update, and by Die or Fadeout.
        /// </summary>
        private bool spawnEffect = true;
        private SkillVisualEffect _effect;
        public readonly VisualEffectsModule visualEffectsModule;
        /// <summary>
        /// Set by RefreshPosition and consumed by AdvanceTick, which pushes the stored position to
        /// the effect.
        /// </summary>
        public bool needInUpdatePosition;
        /// <summary>
        /// Cleared at each Update. While it is true, AdvanceTick skips both position sync and death
        /// detection.
        /// </summary>
        public bool awaitForUpdate;

        public VisualEffectHolder(VisualEffectsModule module, int id, IVisualEffectOwner owner, Vector2 position, SkillVisualEffect source, SkillDataElement skillDataElement, float maxDuration = -1f, bool instant = false) {
            this.visualEffectsModule = module;
            this.values = new Values();
            this.id = id;
            this.player = owner.player;
            this.ownerId = owner.effectOwnerId;
            this.startPosition = position;
            this.position = position;
            // RestoreEffect compares the elapsed battle ticks since this value against the
            // source's tickDuration.
            this.startTick = Battle.current.GetTick();
            this.effectSource = source;
            this.skillDataElement = skillDataElement;
            this.maxDuration = maxDuration;
            this.currentDuration = 0f;
            // Instant effects spawn now, and clearing spawnEffect first keeps Update from spawning
            // a second time.
            if (instant) {
                this.spawnEffect = false;
                this.RestoreEffect();
            }
            // Only records without a skill data element are added to the module's holderValues
            // here.
            if (skillDataElement == null) {
                this.visualEffectsModule.values.holderValues.Add(this.values);
            }
        }

        /// <summary>
        /// Restore path: it wraps a saved record with no live effect. spawnEffect stays true, so
        /// the next Update recreates the visual from the record.
        /// </summary>
        public VisualEffectHolder(VisualEffectsModule module, Values values) {
            this.visualEffectsModule = module;
            this.values = values;
        }

        public int id {
            get => this.values.id;
            private set => this.values.id = value;
        }

        public long startTick {
            get => this.values.creationTick;
            private set => this.values.creationTick = value;
        }

        public int ownerId {
            get => this.values.ownerId;
            private set => this.values.ownerId = value;
        }

        public bool isDeactivated {
            get => this.values.isDeactivated;
            set =>
                this.values.isDeactivated = value;
        }

        public SkillVisualEffect effectSource {
            get => this.values.effectSource;
            private set => this.values.effectSource = value;
        }

        public Vector2 startPosition {
            get => this.values.startPosition;
            private set => this.values.startPosition = value;
        }

        public float maxDuration {
            get => this.values.maxDuration;
            private set => this.values.maxDuration = value;
        }

        public float currentDuration {
            get => this.values.currentDuration;
            private set => this.values.currentDuration = value;
        }

        public Player player {
            get => this.values.player;
            private set => this.values.player = value;
        }

        public bool awaitFadeout {
            get => this.values.awaitFadeout;
            private set => this.values.awaitFadeout = value;
        }

        public Vector2 position {
            get => this.values.position;
            // The stored position always updates. The live effect is only moved if it exists and
            // is not dead.
            set {
                this.values.position = value;
                if (this.effect != null && !this.effect.dead) {
                    this.effect.UpdatePosition(value);
                }
            }
        }

        public bool isDead {
            get => this.values.isDead;
            // isDeactivated is OR-ed with the new value, so once the holder has been dead it stays
            // deactivated even if isDead later reads false.
            private set {
                this.isDeactivated |= value;
                this.values.isDead = value;
            }
        }

        public SkillVisualEffect effect {
            get => this._effect;
            // Assigning a real effect cancels any pending spawn. Assigning null leaves the flag as
            // it was.
            set {
                if (value != null) {
                    this.spawnEffect = false;
                }
                this._effect = value;
            }
        }

        public SkillDataElement skillDataElement {
            get => this.values.skillDataElement;
            private set => this.values.skillDataElement = value;
        }

        /// <summary>
        /// The record dies instead of spawning when it is deactivated or its tick limit has passed.
        /// For example, tickDuration 30 with startTick 100 at tick 130 gives 30 &gt;= 30, so it is
        /// dead. A tickDuration of 0 means no limit. Otherwise it spawns only if no effect exists
        /// yet.
        /// </summary>
        public void RestoreEffect() {
            SkillVisualEffect source = this.effectSource;
            if (!source) {
                GameLog.LogError("RestoreEffect effectSource is null", null);
            }
            if (this.isDeactivated || ((source.tickDuration > 0L) && ((Battle.current.GetTick() - this.startTick) >= source.tickDuration))) {
                this.isDead = true;
            } else if (this.effect == null) {
                this.effect = this.effectSource.Spawn<SkillVisualEffect>(this.position);
                // The object stays inactive while its source, limits, owner and start tick are
                // set, and is activated only at the end.
                this.effect.gameObject.SetActive(false);
                this.effect.gameObject.transform.localPosition = this.position;
                this.effect.source = this.effectSource;
                this.effect.startPosition = this.startPosition;
                this.effect.timeLimit = this.maxDuration;
                this.effect.starterPlayer = this.player;
                this.effect.UpdatePosition(this.position);
                this.effect.SetAlive();
                this.effect.Apply();
                this.effect.holderStartTick = this.startTick;
                this.effect.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Overwrites this holder's own record field by field. The passed record is not kept.
        /// </summary>
        public void Init(Values values) {
            this.values.CopyFrom(values);
        }

        /// <summary>
        /// Runs the deferred spawn once, then lets AdvanceTick resume position and death handling.
        /// </summary>
        public void Update(float deltaTime) {
            if (this.spawnEffect) {
                this.RestoreEffect();
                this.spawnEffect = false;
            }
            this.awaitForUpdate = false;
            if (this.effect != null) {
                this.effect.AdvanceTick(deltaTime);
            }
        }

        public void AdvanceTick(float deltaTime) {
            const bool dead = true;
            this.currentDuration += deltaTime;
            // A deferred fadeout fires on the first tick where the accumulated duration reaches
            // the source's minDuration.
            if (this.awaitFadeout && (this.effectSource.minDuration <= this.currentDuration)) {
                this.Fadeout();
            }
            if (!this.awaitForUpdate) {
                // Position sync is skipped while the battle is restoring. The flag stays set, so
                // the move happens on a later tick.
                if (!Battle.current.isRestoring && (this.effect != null && this.needInUpdatePosition)) {
                    this.effect.UpdatePosition(this.position);
                    this.needInUpdatePosition = false;
                }
                if (!this.spawnEffect) {
                    // The effect counts as dead if it is missing, its object is gone or inactive,
                    // or it reports dead.
                    bool effectDead = this.effect == null || this.effect.gameObject == null || !this.effect.gameObject.activeSelf || (this.effect.dead == dead);
                    // Records are removed only on a change of state. Removal is by reference and
                    // also by id, which clears any copies sharing this id.
                    if (effectDead != this.isDead) {
                        if (effectDead) {
                            this.visualEffectsModule.values.holderValues.Remove(this.values);
                            this.visualEffectsModule.values.holderValues.RemoveAll(x => x.id == this.id);
                        }
                    }
                    this.isDead = effectDead;
                }
            }
        }

        /// <summary>
        /// All three flags are set before the visual is told to die, so neither Update nor
        /// RestoreEffect can respawn it.
        /// </summary>
        public void Die() {
            this.isDead = true;
            this.isDeactivated = true;
            this.spawnEffect = false;
            if (this.effect != null) {
                this.effect.Die();
            }
        }

        /// <summary>
        /// A positive minDuration not yet reached defers the fadeout. For example, minDuration 1.5
        /// at currentDuration 0.4 sets awaitFadeout, and AdvanceTick retries once the duration
        /// reaches 1.5.
        /// </summary>
        public void Fadeout() {
            if ((this.effectSource != null && (this.effectSource.minDuration > 0f)) && (this.effectSource.minDuration > this.currentDuration)) {
                this.awaitFadeout = true;
            } else {
                this.awaitFadeout = false;
                this.spawnEffect = false;
                this.isDeactivated = true;
                // With no live effect the holder dies at once. With one, the visual fades, and
                // AdvanceTick later notices it is dead.
                if (this.effect == null) {
                    this.isDead = true;
                } else {
                    this.effect.FadeOut(null);
                }
            }
        }

        public void RefreshPosition() {
            this.needInUpdatePosition = true;
        }

        /// <summary>
        /// Pausing is forwarded only to a live effect on a holder that is not dead.
        /// </summary>
        public void SetPause(bool pause) {
            if (this.effect != null && !this.isDead) {
                this.effect.SetPause(pause);
            }
        }

        /// <summary>
        /// Record holding everything needed to rebuild the holder after a restore. The live effect
        /// object is not stored in it.
        /// </summary>
        public class Values : ValuesBase {
            public int id;
            public long creationTick;
            public int ownerId;
            public SkillVisualEffect effectSource;
            public Vector2 startPosition;
            public Vector2 position;
            public bool isDead;
            public bool isDeactivated;
            public bool awaitFadeout;
            public SkillDataElement skillDataElement;
            public float maxDuration;
            public Player player;
            public float currentDuration;

            /// <summary>
            /// Copies each field. effectSource, skillDataElement and player remain shared
            /// references.
            /// </summary>
            public void CopyFrom(Values values) {
                this.id = values.id;
                this.creationTick = values.creationTick;
                this.ownerId = values.ownerId;
                this.effectSource = values.effectSource;
                this.startPosition = values.startPosition;
                this.position = values.position;
                this.isDead = values.isDead;
                this.isDeactivated = values.isDeactivated;
                this.skillDataElement = values.skillDataElement;
                this.maxDuration = values.maxDuration;
                this.currentDuration = values.currentDuration;
                this.player = values.player;
                this.awaitFadeout = values.awaitFadeout;
            }
        }
    }
}
