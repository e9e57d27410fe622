/*
 * Moves a point around an ellipse centred on the skill's mouse position and kills units at that
 * point on every tick. The ellipse grows from zero to full size as the tick runs. UnitsTornado
 * holds the tuning values, and Create builds a Modificator bound to them. The Modificator's
 * AdvanceTick runs the base tick and then UpdateTornado. UpdateTornado advances the angle and
 * expansion, moves the first visual effect holder to the new point, kills units found by the
 * element's units filter, and at a fixed rate kills units at points found by this asset's own
 * points filter.
 */
using MW2.Gameplay.Modules.VisualEffects;
using UnityEngine;

namespace MW2.Database.EnergySkills.Modificators {

    using Filters;
    using Gameplay;
    using Gameplay.Modules.Gameplay;
    using Gameplay.Modules.Units;
    using PlayerStatistic = MW2.Gameplay.PlayerStatistic;
    using Skills;

    public class UnitsTornado : SkillUnitsModificatorInfoBase {

        /// <summary>
        /// Full width and height of the ellipse; the orbit offset is halved before scaling, so the
        /// semi-axes are half of these values.
        /// </summary>
        [Header("Parameters")]
        public Vector2 ellipseSize;
        /// <summary>
        /// Degrees per second; converted to radians in UpdateTornado.
        /// </summary>
        public float angularSpeed;
        /// <summary>
        /// Seconds for the ellipse to grow from zero to full size; zero or less means full size at
        /// once.
        /// </summary>
        public float expandEllipseDuration;
        /// <summary>
        /// Firing rate of the building pass: the timer is reset to 1 / killUnitsPerSecond seconds
        /// after each firing.
        /// </summary>
        [Header("House filter")]
        public float killUnitsPerSecond;
        /// <summary>
        /// Only used when it is a SkillPointsFilter; any other filter skips the building pass.
        /// </summary>
        public SkillFilterBase filter;

        public override ModificatorBase Create() {
            return new Modificator(this);
        }

        public class Modificator : UnitsModificatorBase {

            private readonly UnitsTornado tornadoInfo;
            /// <summary>
            /// Radians, kept in [0, 2π) by Mathf.Repeat.
            /// </summary>
            private float currentAngle;
            /// <summary>
            /// Growth factor in [0, 1] that multiplies the orbit offset.
            /// </summary>
            private float currentExpanding;

            /// <summary>
            /// Set after the first lookup, so the holder is searched once; if none was found then,
            /// the property keeps returning null.
            /// </summary>
            private bool isSkillEffectInited;
            private VisualEffectHolder _tornadoEffectHolder;
            /// <summary>
            /// Counts down in seconds and starts at 0, so the first tick fires the building pass at
            /// once.
            /// </summary>
            private float killFromPointTimer;

            /// <summary>
            /// Lazily takes the first visual effect holder registered for this modifier in the
            /// current battle.
            /// </summary>
            private VisualEffectHolder tornadoEffectHolder {
	            get {
		            if (isSkillEffectInited) return this._tornadoEffectHolder;
		            this.isSkillEffectInited = true;
		            
		            var list = Battle.current.visualEffects.GetHolders(this);
		            if (list == null || list.Count == 0)
		            {
			            return null;
		            }

		            this._tornadoEffectHolder = list[0];
		            return this._tornadoEffectHolder;
	            }
            }

            public Modificator(UnitsTornado info) : base(info) {
                this.tornadoInfo = info;
            }

            public override ModificatorBase Clone() {
                var result = base.Clone() as Modificator;
                // A base clone that is not a Modificator comes back as null.
                if (result == null) return result;
                // Copying the orbit state lets the clone carry on from the same angle, size and
                // kill timing.
                result.currentAngle = this.currentAngle;
                result.currentExpanding = this.currentExpanding;
                result.killFromPointTimer = this.killFromPointTimer;
                return result;
            }

            public override void AdvanceTick(float deltaTime) {
                base.AdvanceTick(deltaTime);
                this.UpdateTornado(deltaTime);
            }

            private void UpdateTornado(float deltaTime) {
                // Example: angularSpeed 90 and deltaTime 0.5 add 45°, that is π/4 radians.
                this.currentAngle += deltaTime * this.tornadoInfo.angularSpeed * Mathf.Deg2Rad;
                this.currentAngle = Mathf.Repeat(this.currentAngle, Mathf.PI * 2f);

                if (this.tornadoInfo.expandEllipseDuration <= 0f) {
                    this.currentExpanding = 1f;
                } else {
                    // Example: duration 2 and deltaTime 0.5 add 0.25 per tick, so the ellipse
                    // reaches full size after four ticks.
                    this.currentExpanding += deltaTime / this.tornadoInfo.expandEllipseDuration;
                    this.currentExpanding = Mathf.Clamp01(this.currentExpanding);
                }

                // Example: ellipseSize (4, 2), angle 0, expansion 1 gives (1, 0) / 2 = (0.5, 0),
                // scaled to (2, 0): two units right of the cursor.
                var toAdd =
                    this.currentExpanding * new Vector2(Mathf.Cos(this.currentAngle), Mathf.Sin(this.currentAngle)) /
                    2f;
                toAdd.Scale(this.tornadoInfo.ellipseSize);
                // The centre follows the skill element's mouse position, so the orbit moves with
                // the cursor.
                var newPoint = this.skillElement.mousePosition + toAdd;

                var tornadoEffectHolder = this.tornadoEffectHolder;
                if (tornadoEffectHolder != null)
				{
					tornadoEffectHolder.position = newPoint;
				}

                // Both kill passes use the same point that the effect was moved to.
                this.KillUnits(newPoint);
                this.KillUnitsFromBuildings(deltaTime, newPoint);

            }

            private void KillUnits(Vector2 position) {
                // Uses the skill element's filter, not the tornado's own filter field.
                var filter = this.element.filter as SkillUnitsFilter;
                if (filter == null) return;
                var units = filter.GetUnits(this.skillElement, position, withFakeUnits: false);
                for (int i = 0; i < units.Count; i++) {
                    var unit = units[i] as Unit;
                    if (unit == null) continue;
                    // Only kills that Kill reports as successful are counted as affected units.
                    if (!unit.Kill(PlayerStatistic.Key.UnitsDeadBySkills)) continue;
                    Battle.current.skills.AddAffectedUnitsCount(1);
                }
            }

            private void KillUnitsFromBuildings(float deltaTime, Vector2 position) {
                this.killFromPointTimer -= deltaTime;
                if (this.killFromPointTimer > 0f) return;
                // The timer is reset to the full interval, not added to, so any leftover time from
                // a long tick is dropped; example: 4 per second gives 0.25 s.
                this.killFromPointTimer = 1f / this.tornadoInfo.killUnitsPerSecond;
                var pointsFilter = this.tornadoInfo.filter as SkillPointsFilter;
                if (pointsFilter == null) return;
                var points = pointsFilter.GetPoints(this.skillElement, position);
                if (points == null) return;
                
                for (int i = 0; i < points.Count; i++) {
                    var point = points[i] as PointInfo;
                    if (point == null) continue;
                    // Each matching point loses one unit per firing, credited to the modifier's
                    // owner.
                    point.KillUnits(this.owner, 1, PlayerStatistic.Key.UnitsDeadBySkills);
                }
            }

        }

    }

}
