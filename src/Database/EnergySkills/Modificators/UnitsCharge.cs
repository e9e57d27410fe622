/*
 * When the skill is used, each unit picked by the element's filter receives these settings through
 * Unit.Charge. TryShoot acts only when the unit's shootTimer has run out. It looks for the first
 * untargeted unit of a matching player that is in range and inside a cone around the shooter's
 * movement direction. It kills that unit and reloads with a random charge time; with no target it
 * waits a random short time.
 */
using UnityEngine;
using static MW2.Gameplay.Modules.PlayersModule;
using MW2.Gameplay.Modules.Units;

namespace MW2.Database.EnergySkills.Modificators {
    public class UnitsCharge : SkillUnitsModificatorInfoBase {

        public float shootDistance = 80f;
        public float shootAngle = 90f;
        public float minChargeTime = 0.8f;
        public float maxChargeTime = 1.2f;
        public float minWaitTime = 0.2f;
        public float maxWaitTime = 0.5f;

        public PlayersFilter shootFilter = PlayersFilter.EnemiesAndNeutral;
        
        /// <summary>
        /// Cosine of half the cone angle, filled in by Create, so FindTarget relies on Create
        /// having run. 90 degrees gives cos 45°, about 0.707.
        /// </summary>
        private float halfAngleCos;

        public override ModificatorBase Create() {

            this.halfAngleCos = Mathf.Cos(Mathf.Deg2Rad * this.shootAngle * 0.5f);
            
            return new Modificator(this);

        }

        public bool TryShoot(Unit shooter) {

            if (shooter.shootTimer > 0) return false;

            var target = this.FindTarget(shooter);
            
            if (target == null) {
                // Adds to the timer rather than setting it, so with the defaults the next try
                // comes 0.2 to 0.5 s later.
                shooter.shootTimer += this.GetWaitTime();
                return false;
            }
            
            target.Kill(Gameplay.PlayerStatistic.Key.UnitsDeadBySkills, false, false, false, Gameplay.Scene.UnitSoulDrawer.EffectType.None);

            shooter.shootTimer = this.GetChargeTime();
            
            return true;
            
        }

        public Unit FindTarget(Unit shooter) {

            Vector2 position = shooter.position;
            // The heading comes from movement since the previous position. A step with squared
            // length under 0.1, about 0.32 units, yields no target.
            Vector2 direction = position - shooter.prevPosition;
            if (direction.sqrMagnitude < 0.1f) return null;
            direction.Normalize();
            
            var battle = MW2.Gameplay.Battle.current;
            var groups = battle.units.groups;
            var players = battle.players;
            var owner = shooter.owner;
            
            float shootDist = this.shootDistance;
            // Compares squared distances, so 80 becomes 6400.
            shootDist *= shootDist;
            
            for (var group = groups.first; group != null;) {
                var g = group;
                group = group.next;
                
                // Skips groups whose owner does not match shootFilter relative to the shooter's
                // owner.
                if (players.CompareMyRelations(owner, g.owner, this.shootFilter) == false) continue;

                for (var item = g.units.first; item != null;) {
                    var unit = item;
                    item = item.next;

                    if (unit.targeted) continue;
                    
                    var unitDirection = unit.position - position;
                    if (unitDirection.sqrMagnitude > shootDist) continue;

                    // A dot of zero or less rejects units behind or level with the shooter, before
                    // any normalize is done.
                    if (Vector2.Dot(direction, unitDirection) <= 0f) continue;

                    unitDirection.Normalize();
                    float cos = Vector2.Dot(direction, unitDirection);

                    // Keeps units within half the angle of the heading. The first match is
                    // returned, not the nearest.
                    if (cos < this.halfAngleCos) continue;
                    
                    return unit;
                }
            }

            return null;
        }
        
        public float GetChargeTime() {
            return MW2.Gameplay.Modules.Random.GetFloat(this.minChargeTime, this.maxChargeTime);
        }

        public float GetWaitTime() {
            return MW2.Gameplay.Modules.Random.GetFloat(this.minWaitTime, this.maxWaitTime);
        }

        public class Modificator : UnitsModificatorBase {

            private readonly UnitsCharge info;

            public Modificator(UnitsCharge info) : base(info) {

                this.info = info;

            }
            
            /// <summary>
            /// Units are charged only when the base Use succeeds.
            /// </summary>
            protected override bool Use() {
                var state = base.Use();
                if (state == false) return false;
                this.ChargeUnits();
                return true;
            }

            private void ChargeUnits() {
                
                var objects = this.element.filter.GetObjects(this.skillElement, 0f);
                if (objects == null) return;
                
                for (int i = 0; i < objects.Count; i++) {
                    
                    var unit = objects[i] as Unit;
                    if (unit == null) continue;

                    unit.Charge(this.info);

                }
                
            }
            
        }
    }
}
