/*
 * Each tick, reverses every unit the filter selects, but at most once per unit for this
 * modificator instance. The instance's uniqueId is stored on the unit as a mark. Units that are
 * currently thrown back are skipped until that effect ends, and each reversal adds one to the
 * affected-units count.
 */
using MW2.Gameplay;
using MW2.Gameplay.Modules.Units;
using System.Collections.Generic;
using MW2.Database.Skills;
using UnityEngine;

namespace MW2.Database.EnergySkills.Modificators {
    public class UnitsReverse : SkillUnitsModificatorInfoBase {
        public override ModificatorBase Create() {
            return new Modificator(this);
        }

        public class Modificator : UnitsModificatorBase {
            public Modificator(SkillModificatorInfoBase infoBase) : base(infoBase) {
            }

            public override void AdvanceTick(float deltaTime) {
                base.AdvanceTick(deltaTime);

                List<IModifiable> units = this.element.filter.GetObjects(this.skillElement);
                if (units == null) {
                    return;
                }

                for (int i = 0; i < units.Count; ++i) {
                    Unit unit = units[i] as Unit;
                    // The id check stops a unit that stays inside the filter from being reversed
                    // again on every tick.
                    if (unit == null || unit.lastReverseSkillId == this.uniqueId) {
                        continue;
                    }

                    // Units held by a throw-back are not marked, so they are reversed on a later
                    // tick if they are still selected once the throw-back clears.
                    if (unit.throwBackSkill != null) {
                        continue;
                    }
                    
                    unit.lastReverseSkillId = this.uniqueId;
                    unit.Reverse();
                    Battle.current.skills.AddAffectedUnitsCount(1);
                }
            }
        }
    }
}
