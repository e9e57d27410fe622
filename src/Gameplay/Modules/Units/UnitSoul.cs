/*
 * A pooled soul projectile flies on an arc from a unit's position to a point. Its state lives in a
 * UnitSoulInfo.Values record owned by a battle-state soul entry. Init either attaches an existing
 * entry or spawns a new one and derives flight time, gravity and start velocity. AdvanceTick waits
 * out an optional delay. It cancels the flight if a non-graveyard target has changed owner, and
 * otherwise advances along the arc. On arrival it reports to the target's graveyard module.
 * Destroy returns the object to the pool and can drop the state entry.
 */
namespace MW2.Gameplay.Modules.Units
{
    using MW2.Database.EnergySkills;
    using MW2.Extensions;
    using MW2.Gameplay.Modules.Gameplay;
    using MW2.Gameplay.Scene;
    using System;
    using UnityEngine;

    public class UnitSoul : PoolItem
    {
        private BattleState.Souls.Soul _soulState;

        public UnitSoulInfo.Values values { get; private set; }

        /// <summary>
        /// The setter keeps values pointing at the entry's record. Setting null clears values, and
        /// needToDestroy then reads true.
        /// </summary>
        public BattleState.Souls.Soul soulState
        {
            get => this._soulState;
            set
            {
                this._soulState = value;
                this.values = (this._soulState != null) ? this._soulState.values : null;
            }
        }

        public PointInfo target
        {
            get => this.values.target;
            private set => this.values.target = value;
        }

        public Vector2 sourcePosition
        {
            get => this.values.sourcePosition;
            private set => this.values.sourcePosition = value;
        }

        public Vector2 targetPosition
        {
            get => this.values.targetPosition;
            private set => this.values.targetPosition = value;
        }

        public Vector2 currentPosition
        {
            get => this.values.currentPosition;
            private set => this.values.currentPosition = value;
        }

        public Player unitOwner
        {
            get => this.values.unitOwner;
            private set => this.values.unitOwner = value;
        }

        public Player targetOwner
        {
            get => this.values.targetOwner;
            private set => this.values.targetOwner = value;
        }

        public bool needToDestroy
        {
            // A soul with no state attached counts as finished, so a cleared soul is never
            // advanced.
            get => this.values == null || this.values.needToDestroy;
            private set => this.values.needToDestroy = value;
        }

        public Vector2 startVelocity
        {
            get => this.values.startVelocity;
            private set => this.values.startVelocity = value;
        }

        public float flyDuration
        {
            get => this.values.flyDuration;
            private set => this.values.flyDuration = value;
        }

        public float flyTimer
        {
            get => this.values.flyTimer;
            private set => this.values.flyTimer = value;
        }

        public float gravity
        {
            get => this.values.gravity;
            private set => this.values.gravity = value;
        }

        public float delay
        {
            get => this.values.delay;
            private set => this.values.delay = value;
        }

        public SkillItem plagueSkillItem
        {
            get => this.values.plagueSkillItem;
            private set => this.values.plagueSkillItem = value;
        }

        /// <summary>
        /// The restore path attaches a saved entry as is. Nothing is recomputed, so timer, velocity
        /// and delay continue from the saved values.
        /// </summary>
        public void Init(Module module, BattleState.Souls.Soul state) => 
            this.soulState = state;

        public void Init(Module module, Player unitOwner, Vector2 unitPosition, PointInfo targetPoint, Vector2 targetOffset = new Vector2(), SkillItem plague = null, float delay = -1f)
        {
            // Must come first: every following property setter writes into the values of this
            // freshly spawned entry.
            this.soulState = Battle.current.currentState.souls.Spawn();
            this.needToDestroy = false;
            // Owner at launch time. AdvanceTick compares the point's live owner against this to
            // detect a capture during flight.
            this.targetOwner = targetPoint.GetOwner();
            this.unitOwner = unitOwner;
            this.target = targetPoint;
            this.sourcePosition = unitPosition;
            this.targetPosition = this.target.GetPosition() + targetOffset;
            this.flyTimer = 0f;
            this.plagueSkillItem = plague;
            Vector2 vector = this.targetPosition - this.sourcePosition;
            float magnitude = vector.magnitude;
            // Duration is distance over the configured speed. For example, a distance of 10 at
            // flyVelocity 5 gives 2.
            this.flyDuration = magnitude / Battle.current.parameters.souls.flyVelocity;
            // With g = 2h/T² and the launch velocity below, the arc rises g·T²/8 = h/4 above the
            // straight line at mid-flight. For example, jumpHeight 4 and T 2 give g 2 and a peak 1
            // above the line.
            this.gravity = (2f * Battle.current.parameters.souls.jumpHeight) / (this.flyDuration * this.flyDuration);
            // Straight-line velocity plus an upward g·T/2. At t = T the extra height g·T·T/2 −
            // g·T²/2 is zero, so the arc ends exactly on targetPosition.
            this.startVelocity = (vector / this.flyDuration) + (new Vector2(0f, this.gravity) * (this.flyDuration / 2f));
            // The default of −1 means no wait, because AdvanceTick only counts down while delay is
            // above zero.
            this.delay = delay;
        }

        /// <summary>
        /// The view argument is not read. This only computes the initial currentPosition from the
        /// current timer.
        /// </summary>
        public void SetupVisual(UnitSoulView viewSource)
        {
            this.UpdatePosition();
        }

        /// <summary>
        /// Projectile formula: x moves linearly, and y adds the start velocity and subtracts
        /// g·t²/2. It is skipped when no state is attached.
        /// </summary>
        private void UpdatePosition()
        {
            if (this.soulState != null)
            {
                Vector2 sourcePosition = this.values.sourcePosition;
                float flyTimer = this.flyTimer;
                float x = sourcePosition.x + (this.values.startVelocity.x * flyTimer);
                float y = (sourcePosition.y + (this.values.startVelocity.y * flyTimer)) - (((this.gravity * flyTimer) * flyTimer) / 2f);
                this.currentPosition = new Vector2(x, y);
            }
        }

        /// <summary>
        /// Recycling happens first. The state entry is removed while soulState still refers to it,
        /// and clearing soulState afterwards also nulls values. Passing false leaves the entry in
        /// the battle state.
        /// </summary>
        public void Destroy(bool removeState = true)
        {
            Pool.Recycle<UnitSoul>(this);
            if (removeState)
            {
                Battle.current.currentState.souls.Remove(this.soulState);
            }
            this.soulState = null;
        }

        public void AdvanceTick(float deltaTime)
        {
            if (!this.needToDestroy)
            {
                // The flight starts on the tick after delay drops to zero or below. For example,
                // 0.05 with a 0.1 step becomes −0.05, and the next tick flies.
                if (this.delay > 0f)
                {
                    this.delay -= deltaTime;
                }
                else if ((this.target.baseModule.type != PointInfo.Type.Graveyard) && (this.target.GetOwner() != this.targetOwner))
                {
                    // This runs only when the target is not a graveyard and its owner differs from
                    // the one captured at launch. The soul is then cancelled without reaching the
                    // point.
                    this.needToDestroy = true;
                }
                else
                {
                    this.flyTimer += deltaTime;
                    // The timer is clamped to flyDuration, so the final UpdatePosition lands
                    // exactly on targetPosition.
                    if (this.flyTimer >= this.flyDuration)
                    {
                        this.flyTimer = this.flyDuration;
                        this.needToDestroy = true;
                        // The graveyard module's answer decides whether the point's base value
                        // grows by one for this soul.
                        if (this.target.graveyardModule.OnSoulCame())
                        {
                            this.target.baseModule.value += 1f;
                        }
                    }
                    // Also runs on the arrival tick, after the clamp.
                    this.UpdatePosition();
                }
            }
        }
    }
}
