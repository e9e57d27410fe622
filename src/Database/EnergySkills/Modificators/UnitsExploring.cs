/*
 * Marks units picked by the element's filter when the skill is used. Each gets showTarget set, and
 * its group is flagged as holding at least one such unit.
 */
using MW2.Database.Skills;
using MW2.Gameplay.Modules.Units;

namespace MW2.Database.EnergySkills.Modificators {
    public class UnitsExploring : SkillUnitsModificatorInfoBase {

        public override ModificatorBase Create() {
            return new Modificator(this);
        }

        public class Modificator : UnitsModificatorBase {

            public Modificator(SkillModificatorInfoBase infoBase) : base(infoBase) {}

            /// <summary>
            /// Scanning happens only after the base Use succeeds.
            /// </summary>
            protected override bool Use() {
                var state = base.Use();
                if (state == false) return false;
                this.ScanUnits();
                return true;
            }

            private void ScanUnits() {
                var objects = this.element.filter.GetObjects(this.skillElement, 0f);
                if (objects == null) return;
                for (int i = 0; i < objects.Count; i++) {
                    var u = objects[i] as Unit;
                    if (u == null) return;
                    u.showTarget = true;
                    u.group.hasAnyUnitWithShowTargetFlag = true;
                }
            }
        }
    }
}
