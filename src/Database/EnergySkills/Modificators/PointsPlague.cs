using MW2.Gameplay.Modules.Gameplay;
using MW2.Gameplay.Modules.Units;
using UnityEngine;

namespace MW2.Database.EnergySkills.Modificators {

    /// <summary>
    /// Infects the affected points: they produce slower, show their value to the caster, and every
    /// unit that leaves them carries the plague to the point it enters, which is then infected by
    /// chance (BaseModule.ActivatePlague) unless units arrived there within waveTimeout.
    /// </summary>
    public class PointsPlague : SkillPointModificatorInfoBase {

        [Header("Spreading")]
        public float waveTimeout = 2f;
        public float infectionChancePercent = 50f;

        [Header("Infected point")]
        public float productionSpeedCoefficient = 0.5f;

        public override ModificatorBase Create() {

            return new Modificator(this);

        }

        /// <summary>
        /// Marks a unit spawned from a point with the plague of that point, or clears the mark when
        /// the point has none.
        /// </summary>
        public static void InitUnit(SkillItem plagueSkillItem, Unit unit) {

            unit.plagueSkillItem = plagueSkillItem;

        }

        public class Modificator : PointsModificatorBase {

            public readonly PointsPlague info;

            public Modificator(PointsPlague info) : base(info) {
                this.info = info;
            }

            protected override bool Use() {

                if (base.Use() == false) return false;

                var skillItem = this.skillElement.skillItem;
                for (int i = 0; i < this.points.Count; ++i) {

                    var point = this.points[i];
                    // A point keeps the first plague that reached it.
                    if (point.baseModule.values.plagueSkillItem == null) point.baseModule.values.plagueSkillItem = skillItem;
                    point.ShowHideValue(false);

                }

                return true;

            }

            protected override void OnPointDeactivated(PointInfo point) {

                var skillElement = this.skillElement;
                if (skillElement != null && point.baseModule.values.plagueSkillItem == skillElement.skillItem) point.baseModule.values.plagueSkillItem = null;
                point.ShowHideValue(false);

            }

        }

    }

}
