/*
 * After the skill has been used, multiplies the area speed coefficient of every unit the filter
 * selects by speedCoefficient on each tick. Units outside the filter are not touched. A missing
 * filter or an empty result makes the tick do nothing.
 */
using MW2.Gameplay.Modules.Units;
using MW2.Database.Skills;
using System.Collections.Generic;
using MW2.Database.EnergySkills.Filters;
using MW2.Gameplay.Modules.Gameplay;
using MW2.Gameplay;

namespace MW2.Database.EnergySkills.Modificators {
    public class UnitsSpeedInAreaCoefficient : SkillUnitsModificatorInfoBase {
        public float speedCoefficient = 1f;

        public override ModificatorBase Create() {
            return new Modificator(this);
        }

        public class Modificator : UnitsModificatorBase {

            public readonly UnitsSpeedInAreaCoefficient info;

            public Modificator(UnitsSpeedInAreaCoefficient info) : base(info) {
                this.info = info;
            }

            public override void AdvanceTick(float deltaTime) {
                base.AdvanceTick(deltaTime);
                this.UpdateEffect();
            }

            void UpdateEffect() {
                // Nothing is applied until Use has succeeded.
                if (this.isUsed == false) {
                    return;
                }
                
                var filter = this.element.filter;
                if (filter == null) {
                    return;
                }

                List<IModifiable> units = filter.GetObjects(this.skillElement);
                if (units == null) {
                    return;
                }

                for (int i = 0; i < units.Count; ++i) {
                    Unit unit = units[i] as Unit;
                    if (unit == null) {
                        continue;
                    }

                    // This is a multiplication, so it combines with any factor already in
                    // areaSpeedCoefficient. For example, 0.5 applied to a value of 0.8 gives 0.4.
                    unit.areaSpeedCoefficient *= this.info.speedCoefficient;
                }
            }
        }
    }
}
