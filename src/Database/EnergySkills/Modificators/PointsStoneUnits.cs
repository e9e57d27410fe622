/*
 * Freezes units chosen by a filter for as long as the skill is in use. After use, each tick adds
 * to a running timer and asks the filter, only when it is a SkillUnitsFilter, for units near the
 * skill's mouse position at that elapsed time. Each returned Unit that is not already frozen is
 * frozen for freezeDuration with the configured aura type.
 */
namespace MW2.Database.EnergySkills.Modificators {

    using MW2.Database.EnergySkills.Filters;
    using UnityEngine;
    using MW2.Database.Skills;
    using MW2.Gameplay.Modules.Units;

    public class PointsStoneUnits : SkillPointModificatorInfoBase, IModifiableEffectDuration {

        [Header("Aura")]
        public SkillEffectInfo.EffectType auraType = SkillEffectInfo.EffectType.Freeze;
        public SkillFilterBase unitsFilter;
        public float freezeDuration = 4f;

        /// <summary>
        /// Duration modifiers read and write freezeDuration directly through this property.
        /// </summary>
        public float effectDuration { get => this.freezeDuration; set => this.freezeDuration = value; }
        public float effectDurationFromValue { get; set; }
        public float effectDurationToValue { get; set; }

        public PointsStoneUnits() : base() {
        }

        public override ModificatorBase Create() {

            return new Modificator(this);

        }

        public class Modificator : PointsModificatorBase {

            private float filterTimer = 0f;
            public readonly PointsStoneUnits info;

            public Modificator(PointsStoneUnits info) : base(info) {
                this.info = info;
            }

            public override ModificatorBase Clone() {

                var modificator = base.Clone() as Modificator;
                if (modificator == null) return null;

                // The timer is copied so the clone passes the same elapsed time to the filter.
                modificator.filterTimer = this.filterTimer;

                return modificator;

            }

            public override void AdvanceTick(float deltaTime) {

                base.AdvanceTick(deltaTime);
                this.UpdateFilter(deltaTime);

            }

            private void UpdateFilter(float deltaTime) {

                if (this.isUsed == false) return;

                this.filterTimer += deltaTime;
                var filter = this.info.unitsFilter as SkillUnitsFilter;
                if (filter == null) return;

                var units = filter.GetUnits(this.owner, this.skillElement.mousePosition, this.filterTimer, 0f);
                for (int i = 0; i < units.Count; ++i) {

                    var modifiableUnit = units[i];
                    var unit = modifiableUnit as Unit;
                    // Units with a running freeze timer are skipped, so an active freeze is not
                    // restarted on every tick.
                    if (unit == null || unit.freezeTimer > 0f) continue;

                    UnitsFreeze.FreezeUnit(unit, null, this.info.freezeDuration, this.info.freezeDuration, this.info.auraType);

                }

            }

        }

    }

}
