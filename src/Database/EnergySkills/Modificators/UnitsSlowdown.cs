/*
 * Each tick, sets the slowdown coefficient on every unit the filter selects. Each unit adds to the
 * battle's affected-units count only the first time it is seen. The unitsEffectSpeed property
 * tunes the coefficient.
 */
using MW2.Gameplay;
using MW2.Gameplay.Modules.Units;
using MW2.Database.Skills;
using System.Collections.Generic;

namespace MW2.Database.EnergySkills.Modificators {
    public class UnitsSlowdown : SkillUnitsModificatorInfoBase, IModifiableUnitsSpeed {
        [UnityEngine.Header("Parameters")]
        public float slowdownCoefficient;

        public override ModificatorBase Create() {
            return new Modificator(this);
        }

        public class Modificator : UnitsModificatorBase {

            readonly UnitsSlowdown info;
            /// <summary>
            /// Holds every unit this modificator has counted and is never cleared, so it keeps
            /// those units referenced for the modificator's lifetime.
            /// </summary>
            readonly HashSet<Unit> countedUnits = new HashSet<Unit>();

            public Modificator(UnitsSlowdown info) : base(info) {
                this.info = info;
            }

            public override void AdvanceTick(float deltaTime) {
                base.AdvanceTick(deltaTime);
                this.SlowdownUnits();
            }

            void SlowdownUnits() {
                List<IModifiable> units = this.element.filter.GetObjects(this.skillElement);
                if (units == null) {
                    return;
                }

                for (int i = 0; i < units.Count; ++i) {
                    Unit unit = units[i] as Unit;
                    if (unit == null) {
                        continue;
                    }
                    // This is an assignment, not a multiplication, so repeated ticks do not
                    // compound and the value is the same for every selected unit.
                    unit.skillSlowdownCoefficient = this.info.slowdownCoefficient;
                    // Counted only the first time, so one unit adds to the affected total once.
                    if (this.countedUnits.Add(unit)) {
                        Battle.current.skills.AddAffectedUnitsCount(1);
                    }
                }
            }
        }

        public float unitsEffectSpeed {
            get {
                return this.slowdownCoefficient;
            }
            set {
                this.slowdownCoefficient = value;
            }
        }
    }
}
