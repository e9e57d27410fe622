/*
 * Damages the targeted points in two stages. Use kills killPercent of each point's unit value at
 * once. Each tick then runs a countdown from waveDelay; when it reaches zero, the wave is fixed at
 * the first point's position and every later tick kills the units that waveFilter finds there. The
 * effect properties map unit count to killPercent and force to the wave filter's rangeVelocity.
 */
using MW2.Database.EnergySkills.Filters;
using MW2.Database.Skills;
using MW2.Gameplay;
using MW2.Gameplay.Modules.Gameplay;
using MW2.Gameplay.Modules.Units;
using MW2.Gameplay.Scene;
using UnityEngine;

namespace MW2.Database.EnergySkills.Modificators {
    public class PointsBomb : SkillPointModificatorInfoBase, IModifiableUnitsCount, IModifiableEffectForce {
        public SkillFilterBase waveFilter;
        public float killPercent = 75f;
        public float waveDelay = 2f;

        public override ModificatorBase Create() {
            return new Modificator(this);
        }
        
        public class Modificator : PointsModificatorBase {
            public readonly PointsBomb info;

            private float waveDelayTimer;
            private bool isWaveStarted;
            private Vector2 wavePosition;

            public Modificator(PointsBomb info) : base(info) {
                this.info = info;
                // The countdown starts at waveDelay when the modifier is created.
                this.waveDelayTimer = this.info.waveDelay;
            }

            /// <summary>
            /// Reports a shift of minus waveDelay, the same offset that UpdateWave passes to the
            /// wave filter.
            /// </summary>
            public override float timeShift {
                get {
                    return -this.info.waveDelay;
                }
            }

            public override ModificatorBase Clone() {
                var item = base.Clone() as Modificator;
                if (item == null) return null;
                // A clone copies the countdown, the start flag and the position, so it continues
                // the wave where the original is.
                item.waveDelayTimer = this.waveDelayTimer;
                item.isWaveStarted = this.isWaveStarted;
                item.wavePosition = this.wavePosition;
                return item;
            }

            protected override bool Use() {
                if (base.Use() == false) return false;
                this.Explode();
                return true;
            }

            private void Explode() {
                for (var i = 0; i < this.points.Count; i++) {
                    var point = this.points[i];
                    // A point value of 40 at 75 percent gives 30; the int cast truncates, so 30.9
                    // kills 30.
                    var killCount = point.baseModule.value * this.info.killPercent / 100f;
                    point.KillUnits(this.owner, (int) killCount, PlayerStatistic.Key.UnitsDeadBySkills);
                }
            }

            private void StartWaveEffect() {
                // With no points the wave position stays at its default of zero.
                if (this.points.Count == 0) return;
                this.wavePosition = this.points[0].position;
            }
            
            public override void AdvanceTick(float deltaTime) {
                base.AdvanceTick(deltaTime);
                this.UpdateWave(deltaTime);
            }

            private void UpdateWave(float deltaTime) {
                this.waveDelayTimer -= deltaTime;
                // Positive time left means the wave has not begun; once the timer reaches zero it
                // keeps falling, so this check passes on every later tick.
                if (this.waveDelayTimer > 0f) return;
                // The position is taken only once, on the first tick the wave runs.
                if (this.isWaveStarted == false) {
                    this.StartWaveEffect();
                    this.isWaveStarted = true;
                }
                var units = this.info.waveFilter.GetObjects(this.skillElement, this.wavePosition, -this.info.waveDelay);
                for (var i = 0; i < units.Count; i++) {
                    var unit = units[i] as Unit;
                    if (unit == null) continue;
                    var result = unit.Kill(PlayerStatistic.Key.UnitsDeadBySkills, false);
                    // Only successful kills are added to the owner's statistics and to the skills
                    // module's affected count.
                    if (result == false) continue;
                    this.skillElement.owner.stats.Add(PlayerStatistic.Key.UnitsDeadBySkills);
                    Battle.current.skills.AddAffectedUnitsCount();
                }
            }

        }

        public float effectUnitsCount {
            get { return this.killPercent; }
            set { this.killPercent = value; }
        }

        public float effectUnitsCountFromValue {
            get;
            set;
        }

        public float effectUnitsCountToValue {
            get;
            set;
        }

        public float effectForce {
            get {
                // Force is available only when the wave filter is a SkillUnitsFilter; otherwise it
                // reads as 0 and writes are ignored.
                var velocityFilter = this.waveFilter as SkillUnitsFilter;
                if (velocityFilter == null) return 0f;
                return velocityFilter.rangeVelocity;
            }
            set {
                var velocityFilter = this.waveFilter as SkillUnitsFilter;
                if (velocityFilter == null) return;
                velocityFilter.rangeVelocity = value;
            }
        }

        public float effectForceFromValue {
            get;
            set;
        }

        public float effectForceToValue {
            get;
            set;
        }

    }
}
