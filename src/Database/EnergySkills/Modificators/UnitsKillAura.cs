/*
 * Gives the units selected at use a kill aura. Each such unit then kills one nearby unit per
 * collision check until the aura's time runs out. The modificator's Use only calls CreateKillAura
 * on each unit. The per-unit AdvanceTick and AttemptToKill on this info drive the aura through the
 * unit's killAuraTimer and killAuraCollisionCheckCooldown fields. Targets come from auraFilter,
 * which must be a SkillUnitsFilter.
 */
using MW2.Gameplay;
using MW2.Gameplay.Modules.Units;
using System.Collections.Generic;
using MW2.Database.Skills;
using ME;
using MW2.Database.EnergySkills.Filters;
using MW2.Gameplay.Scene;
using UnityEngine;

namespace MW2.Database.EnergySkills.Modificators {
    public class UnitsKillAura : SkillUnitsModificatorInfoBase, IModifiableEffectDuration, IModifiableEffectRange {
        public float killAuraDuration = 5f;
        public float killAuraCollisionCheckCooldown = 0.2f;
        public float killAuraAfterDamageCooldown = 0.5f;
        public SkillFilterBase auraFilter;
        SkillUnitsFilter _unitsFilter;

        /// <summary>
        /// The cast runs on each access. If auraFilter is not a SkillUnitsFilter, it is cleared, so
        /// later reads return null straight away.
        /// </summary>
        public SkillUnitsFilter unitsFilter {
            get {
                if (this.auraFilter == null) {
                    return null;
                }

                this._unitsFilter = this.auraFilter as SkillUnitsFilter;
                if (this._unitsFilter == null) {
                    this.auraFilter = null;
                    return null;
                }

                return this._unitsFilter;
            }
        }

        public override ModificatorBase Create() {
            return new Modificator(this);
        }

        /// <summary>
        /// Caps the remaining aura time at killAuraAfterDamageCooldown rather than ending it. With
        /// the default 0.5, a remaining 3 becomes 0.5 and a remaining 0.2 stays 0.2. It also clears
        /// killAura and removes the halo.
        /// </summary>
        public void AttemptToKill(Unit unit) {
            unit.killAuraTimer = Mathf.Min(unit.killAuraTimer, this.killAuraAfterDamageCooldown);
            unit.killAura = null;
            unit.RemoveHalo(this.auraType);
        }

        /// <summary>
        /// Asks the units filter for units around the unit's position, relative to its group's
        /// owner, using a pooled list. The first unit returned is the target. The list goes back to
        /// the pool before returning.
        /// </summary>
        Unit FindTarget(Unit unit) {
            var pool = ME.ListPool<IModifiable>.Get();
            this.unitsFilter.GetUnits(pool, unit.group.owner, unit.position, 0f, 0f, false);
            var result = pool.Count > 0 ? pool[0] as Unit : null;
            ME.ListPool<IModifiable>.Release(pool);
            return result;
        }

        /// <summary>
        /// Called per unit with the tick delta. Once the aura time reaches zero, killAura is
        /// cleared and no further checks run.
        /// </summary>
        public void AdvanceTick(Unit unit, float deltaTime) {
            unit.killAuraTimer -= deltaTime;
            if (unit.killAuraTimer <= 0f) {
                unit.killAura = null;
                return;
            }

            unit.killAuraCollisionCheckCooldown -= deltaTime;
            if (unit.killAuraCollisionCheckCooldown > 0f) {
                return;
            }

            // The cooldown is added rather than assigned, so overshoot carries over. With a
            // cooldown of 0.2, a value of -0.05 becomes 0.15, which keeps checks 0.2 s apart on
            // average.
            unit.killAuraCollisionCheckCooldown += this.killAuraCollisionCheckCooldown;

            Unit target = FindTarget(unit);
            if (target == null) {
                return;
            }

            target.Kill(PlayerStatistic.Key.UnitsDeadBySkills, noSoul: false, noDecrease: false, noPuff: false, effectType: UnitSoulDrawer.EffectType.None);
        }

        public class Modificator : UnitsModificatorBase {
            public readonly UnitsKillAura info;

            public Modificator(UnitsKillAura info) : base(info) {
                this.info = info;
            }

            protected override bool Use() {
                if (base.Use() == false) {
                    return false;
                }

                this.CastAura();
                return true;
            }

            void CastAura() {
                List<IModifiable> units = this.element.filter.GetObjects(this.skillElement);
                if (units == null) {
                    return;
                }

                for (int i = 0; i < units.Count; ++i) {
                    Unit unit = units[i] as Unit;
                    if (unit == null) {
                        continue;
                    }

                    unit.CreateKillAura(this.info);
                }
            }
        }

        /// <summary>
        /// The effect duration maps onto killAuraDuration. The From and To values are plain stored
        /// properties.
        /// </summary>
        public float effectDuration {
            get { return this.killAuraDuration;}
            set { this.killAuraDuration = value; }
        }
        public float effectDurationFromValue { get; set; }
        public float effectDurationToValue { get; set; }
        /// <summary>
        /// The range reads and writes inRange on the aura's units filter.
        /// </summary>
        public float effectRange {
            get { return this.unitsFilter.inRange; }
            set { this.unitsFilter.inRange = value; }
        }
    }
}
