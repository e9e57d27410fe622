/*
 * Kills the units the skill's filter selects, either every tick or once per killEvery interval,
 * until maxKills is reached. The kill count and the interval timer live on the modificator. When
 * the limit is hit in the middle of a pass, the modificator deactivates itself from its skill
 * element. The three unit-count properties all read and write the same maxKills value.
 */
using MW2.Gameplay;
using MW2.Gameplay.Modules.Units;
using MW2.Gameplay.Scene;
using System.Collections.Generic;
using UnityEngine.UI.Windows.Plugins.GameData;
using UnityEngine;
using ME;
using MW2.Database.Skills;

namespace MW2.Database.EnergySkills.Modificators {
    public class UnitsKill : SkillUnitsModificatorInfoBase, IModifiableUnitsCount {
        [Header("Set to -1 if you need in infinity count")]
        public GDInt maxKills;

        [Header("Kill timer")]
        public GDFloat killEvery;

        public bool noPuff;

        public UnitSoulDrawer.EffectType killEffectType;

        public override ModificatorBase Create() {
            return new Modificator(this);
        }

        public class Modificator : UnitsModificatorBase {
            public UnitsKill unitsKillInfo { get; private set; }

            public Modificator(UnitsKill info) : base(info) {
                this.unitsKillInfo = info;
            }

            /// <summary>
            /// A negative maxKills never completes, which gives an unlimited count. A maxKills of 0
            /// is complete from the start, so nothing is killed.
            /// </summary>
            public bool isComplete {
                get {
                    return this.unitsKillInfo.maxKills.Get() >= 0 && this.unitsKillInfo.maxKills.Get() <= this.killedCount;
                }
            }

            public int killedCount { get; private set; }

            public float killTimer { get; private set; }

            public override void AdvanceTick(float deltaTime) {
                base.AdvanceTick(deltaTime);

                if (this.isComplete == true) {
                    return;
                }

                // The kill runs when the timer was already at or below zero before this tick, and
                // the timer is then reset. With killEvery 1 and ticks of 0.25, the timer starting
                // at 0 kills on the first tick, then counts 1, 0.75, 0.5, 0.25 down to 0, and
                // kills again on the sixth tick. A killEvery of zero or less kills on every tick.
                if (this.unitsKillInfo.killEvery.Get() > 0f) {
                    float prev = this.killTimer;
                    this.killTimer -= deltaTime;
                    if (prev > 0f) {
                        return;
                    }

                    this.killTimer = this.unitsKillInfo.killEvery.Get();
                }

                List<IModifiable> units = this.element.filter.GetObjects(this.skillElement);
                if (units == null) {
                    return;
                }

                // One pass goes on killing eligible units until the limit is reached; it does not
                // stop after a single kill.
                for (int i = 0; i < units.Count; ++i) {
                    if (this.isComplete == true) {
                        return;
                    }

                    Unit unit = units[i] as Unit;
                    // Fake units are skipped and do not count toward maxKills.
                    if (unit == null || unit.isFake == true) {
                        continue;
                    }

                    if (unit.Kill(
                        PlayerStatistic.Key.UnitsDeadBySkills, 
                        noSoul: false, 
                        noDecrease: false, 
                        noPuff: this.unitsKillInfo.noPuff,
                        effectType: this.unitsKillInfo.killEffectType) == false) {
                        // Kills that Kill reports as failed add nothing to the statistic, the
                        // count or the limit.
                        continue;
                    }
                    
                    skillElement.owner.stats.Add(PlayerStatistic.Key.UnitsKilledByPlayerSkills, 1f);
                    ++this.killedCount;
                    Battle.current.skills.AddAffectedUnitsCount(1);

                    if (isComplete == true) {
                        this.skillElement.Deactivate(this);
                        break;
                    }
                }
            }

            public override ModificatorBase Clone() {
                Modificator mod = base.Clone() as Modificator;
                if (mod == null) {
                    return null;
                }

                // Clone copies the kill count and the timer, so the clone resumes with the same
                // progress.
                mod.killedCount = this.killedCount;
                mod.killTimer = this.killTimer;
                mod.unitsKillInfo = this.unitsKillInfo;
                return mod;
            }
        }

        /// <summary>
        /// All three count properties map to maxKills. The cast truncates, so 2.9 becomes 2, and -1
        /// stays -1, which keeps the count unlimited.
        /// </summary>
        public float effectUnitsCount {
            get {
                return this.maxKills.Get();
            }
            set {
                this.maxKills.ForceSet((int)value);
            }
        }

        public float effectUnitsCountFromValue {
            get {
                return this.maxKills.Get();
            }
            set {
                this.maxKills.ForceSet((int)value);
            }
        }

        public float effectUnitsCountToValue {
            get {
                return this.maxKills.Get();
            }
            set {
                this.maxKills.ForceSet((int)value);
            }
        }
    }
}
