/*
 * Once the skill has been used, gives every unit the filter selects a random countdown each tick.
 * When a unit's countdown runs out, its killerSkill is set to this info. The countdown is kept on
 * the unit itself, and draws come from a generator seeded with the battle tick. Units that already
 * have a killerSkill are left alone.
 */
using MW2.Gameplay.Modules.Units;
using MW2.Database.Skills;
using System.Collections.Generic;
using MW2.Gameplay.Modules;
using MW2.Gameplay;

namespace MW2.Database.EnergySkills.Modificators {
    public class UnitsSandStorm : SkillUnitsModificatorInfoBase {
        public float minTime = 2f;
        public float maxTime = 10f;

        public override ModificatorBase Create() {
            return new Modificator(this);
        }

        public class Modificator : UnitsModificatorBase {

            public readonly UnitsSandStorm info;
            readonly C5.C5Random random;

            public Modificator(UnitsSandStorm info) : base(info) {
                this.info = info;
                // The generator is seeded with the current battle tick. Clone calls CopyFrom on
                // the clone's generator with this one.
                this.random = new C5.C5Random(Battle.current.GetTick());
            }

            public override ModificatorBase Clone() {
                Modificator mod = base.Clone() as Modificator;
                if (mod == null) {
                    return null;
                }
                mod.random.CopyFrom(this.random);
                return mod;
            }

            public override void AdvanceTick(float deltaTime) {
                base.AdvanceTick(deltaTime);

                // Nothing happens until Use has succeeded.
                if (this.isUsed == false) {
                    return;
                }

                this.UseStorm(deltaTime);
            }

            void UseStorm(float deltaTime) {
                
                List<IModifiable> units = this.element.filter.GetObjects(this.skillElement);
                if (units == null) {
                    return;
                }

                for (int i = 0; i < units.Count; ++i) {
                    Unit unit = units[i] as Unit;
                    if (unit == null) {
                        continue;
                    }

                    // A unit already marked by any skill keeps that mark and its timer.
                    if (unit.killerSkill != null) {
                        continue;
                    }

                    // A unit is only marked when the timer drops strictly below zero. With a draw
                    // of 5, a unit that stays in the storm is marked about 5 s later. A timer that
                    // lands exactly on 0 is not marked, and the next tick draws a fresh time
                    // instead.
                    if (unit.sandStormTimer > 0f) {
                        unit.sandStormTimer -= deltaTime;
                        if (unit.sandStormTimer < 0f) {
                            unit.killerSkill = this.info;
                        }
                    } else {
                        // A timer at or below zero is replaced by a new draw between minTime and
                        // maxTime. A unit that left the storm keeps its partly used timer when it
                        // comes back.
                        unit.sandStormTimer = Random.GetFloat(this.info.minTime, this.info.maxTime, this.random);
                    }
                }
            }
        }
    }
}
