/*
 * Each tick, kills every unit the skill's filter currently selects. A unit counts as having
 * reached home when the route end it is heading toward belongs to its own owner. For such units a
 * soul is spawned at that point before the kill, and the home flag is passed to Kill. Only kills
 * that Kill reports as successful are added to the battle's affected-units count. Because the
 * check runs every tick, units that enter the filter later are removed too.
 */
using MW2.Gameplay;
using MW2.Gameplay.Modules.Gameplay;
using MW2.Gameplay.Modules.Units;
using MW2.Gameplay.Scene;
using ME;
using System.Collections.Generic;
using MW2.Database.Skills;
using Unit = MW2.Gameplay.Modules.Units.Unit;

namespace MW2.Database.EnergySkills.Modificators {
    public class UnitsGoHome : SkillUnitsModificatorInfoBase {
        public override ModificatorBase Create() {
            return new Modificator(this);
        }

        public class Modificator : UnitsModificatorBase {
            public Modificator(SkillModificatorInfoBase infoBase) : base(infoBase) {
            }

            public override void AdvanceTick(float deltaTime) {
                base.AdvanceTick(deltaTime);
                MoveUnitsHome();
            }

            void MoveUnitsHome() {
                List<IModifiable> units = this.element.filter.GetObjects(this.skillElement);
                if (units == null) {
                    return;
                }
                
                MW2.Gameplay.Modules.Units.Module unitsModule = Battle.current.units;
                
                for (int i = 0; i < units.Count; ++i) {
                    Unit unit = units[i] as Unit;
                    if (unit == null) {
                        continue;
                    }
                    // The point is route.toPoint when direction is false and route.fromPoint
                    // otherwise, and only that point's owner decides the home case.
                    PointInfo point = (unit.direction == false ? unit.route.toPoint : unit.route.fromPoint);
                    
                    bool inHome = false;
                    if (point.GetOwner() == unit.owner) {
                        unitsModule.SpawnSoul(unit, point, UnityEngine.Vector2.zero);
                        inHome = true;
                    }

                    // A false result skips the counter, so a unit that Kill refuses is not counted
                    // even though its soul may already have been spawned above.
                    if (unit.Kill(PlayerStatistic.Key.UnitsDeadBySkills, true, inHome, false, UnitSoulDrawer.EffectType.None) == false) {
                        continue;
                    }
                    
                    Battle.current.skills.AddAffectedUnitsCount(1);
                }
            }
        }
    }
}
