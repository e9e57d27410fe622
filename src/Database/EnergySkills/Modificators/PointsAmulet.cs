/*
 * Turns back units near the targeted points. On every tick after the modifier is used, it scans
 * the unit groups whose owner passes reverseUnitsFilter relative to this owner and whose route
 * leads to one of the points. Units heading that way within reverseDistance are reversed and have
 * their speed coefficient multiplied by unitsSpeed, until maxReverseCount units have been turned
 * in total. The count lives on the modifier and is copied by Clone.
 */
using ME;
using MW2.Database.Skills;
using MW2.Extensions;
using MW2.Gameplay;
using MW2.Gameplay.Modules.Gameplay;
using static MW2.Gameplay.Modules.PlayersModule;
using MW2.Gameplay.Modules.Units;

namespace MW2.Database.EnergySkills.Modificators {
    public class PointsAmulet : SkillPointModificatorInfoBase, IModifiableUnitsCount, IModifiableUnitsSpeed {
        public float reverseDistance = 100f;
        public int maxReverseCount = 50;
        public float unitsSpeed = 1f;
        public PlayersFilter reverseUnitsFilter = PlayersFilter.EnemiesAndNeutral;

        public override ModificatorBase Create() {
            return new Modificator(this);
        }

        public class Modificator : PointsModificatorBase {
            public readonly PointsAmulet info;
            private int reversedCount;
            public Modificator(PointsAmulet info) : base(info) {
                this.info = info;
            }
            
            public override void AdvanceTick(float deltaTime) {
                base.AdvanceTick(deltaTime);
                this.ReverseUnits();
            }

            public override ModificatorBase Clone() {
                var item = base.Clone() as Modificator;
                if (item == null) return null;
                item.reversedCount = this.reversedCount;
                return item;
            }

            private bool CheckCount() {
                // A maximum of zero or less means there is no limit.
                if (this.info.maxReverseCount <= 0f) return true;
                return this.reversedCount < this.info.maxReverseCount;
            }

            private void ReverseUnits() {
                if (this.CheckCount() == false) return;
                if (this.isUsed == false) return;
                if (this.points == null || this.points.Count == 0) return;
                var battle = Battle.current;
                var groups = battle.units.groups;

                for (var group = groups.first; group != null; group = group.next) {
                    if (battle.players.CompareMyRelations(this.owner, group.owner, this.info.reverseUnitsFilter) == false) {
                        continue;
                    }
                    var route = group.route;
                    bool direction;
                    // direction is the flag for which route.GetTo yields one of the points; if
                    // both ends are points, true wins, and groups whose route touches neither are
                    // skipped.
                    if (this.points.Contains(route.GetTo(true)) == true) {
                        direction = true;
                    } else if (this.points.Contains(route.GetTo(false)) == true) {
                        direction = false;
                    } else {
                        continue;
                    }

                    for (var unit = group.units.first; unit != null; unit = unit.next) {
                        // Checked for each unit, so reaching the cap in the middle of a group ends
                        // the whole scan: with a maximum of 50 and 49 already turned, one more
                        // unit is reversed and the method returns.
                        if (this.CheckCount() == false) return;
                        if (unit.direction != direction) continue;
                        if (unit.distanceToPoint > this.info.reverseDistance) continue;
                        unit.Reverse();
                        // The factor multiplies whatever coefficient the unit already has.
                        unit.speedCoefficient *= this.info.unitsSpeed;
                        ++this.reversedCount;
                    }
                }
            }
        }

        public float effectUnitsCount {
            get { return this.maxReverseCount; }
            // Float writes are truncated: 12.7 sets a maximum of 12.
            set { this.maxReverseCount = (int) value; }
        }

        public float effectUnitsCountFromValue {
            get;
            set;
        }

        public float effectUnitsCountToValue {
            get;
            set;
        }

        public float unitsEffectSpeed {
            get { return this.unitsSpeed; }
            set { this.unitsSpeed = value; }
        }

    }
}
