/*
 * Freezes units in the element's filter area for a random time. On each tick, any filtered unit
 * without a running freeze is frozen again, so a unit that stays in the area is refrozen as soon
 * as its timer ends. The work is done in FreezeUnit, which callers can also use with other
 * durations or with no random source.
 */
using C5;
using MW2.Database.Skills;
using MW2.Gameplay;
using MW2.Gameplay.Modules.Gameplay;
using MW2.Gameplay.Modules.Units;
using MW2.Gameplay.Scene;
using UnityEngine;

namespace MW2.Database.EnergySkills.Modificators {
    public class UnitsFreeze : SkillUnitsModificatorInfoBase, IModifiableEffectDuration {
        
        /// <summary>
        /// Bounds of the random freeze time in seconds, exposed as the from and to values of the
        /// modifiable duration.
        /// </summary>
        public float minFreezeDuration = 10f;
        public float maxFreezeDuration = 14f;

        public override ModificatorBase Create() {
            return new Modificator(this);
        }

        /// <summary>
        /// Returns false for null or already frozen units. Otherwise it draws a time between
        /// minDuration and maxDuration, or uses minDuration when random is null. It then reveals
        /// the unit, starts its timer, adds the halo and counts the unit as affected.
        /// </summary>
        public static bool FreezeUnit(Unit unit, C5Random random, float minDuration, float maxDuration, SkillEffectInfo.EffectType effectType = SkillEffectInfo.EffectType.None) {
                
            if (unit == null || unit.freezeTimer > 0) return false;

            float time = random != null ? MW2.Gameplay.Modules.Random.GetFloat(minDuration, maxDuration, random) : minDuration;
            
            unit.DisableInvisible();
            unit.freezeTimer = time;
            unit.AddHalo(effectType);

            Battle.current.skills.AddAffectedUnitsCount(1);
            
            return true;

        }

        #region IModifiableEffectDuration
        /// <summary>
        /// The single duration reads 0 and ignores writes; the range is held in the from and to
        /// values.
        /// </summary>
        public float effectDuration { 
            get => 0f; 
            set {} 
        }

        public float effectDurationFromValue { 
            get => this.minFreezeDuration; 
            set => this.minFreezeDuration = value; 
        }

        public float effectDurationToValue { 
            get => this.maxFreezeDuration; 
            set => this.maxFreezeDuration = value; 
        }
        #endregion

        public class Modificator : UnitsModificatorBase {

            private UnitsFreeze info;
            private readonly C5Random random;

            public Modificator(UnitsFreeze info) : base(info) {

                this.info = info;
                // Seeded from the battle tick plus one, so modificators created on the same tick
                // draw the same durations.
                this.random = new C5Random(Battle.current.GetTick() + 1);

            }

            public override ModificatorBase Clone() {

                var copy = base.Clone() as Modificator;
                if (copy == null) return null;

                // Copies this generator's state into the copy's generator.
                copy.random.CopyFrom(this.random);
                
                return copy;
            }

            public override void AdvanceTick(float deltaTime) {

                base.AdvanceTick(deltaTime);
                
                var objects = this.element.filter.GetObjects(this.skillElement, 0f);
                if (objects == null) return;
                
                for (int i = 0, cnt = objects.Count; i < cnt; ++i) {

                    var unit = objects[i] as Unit;
                    if (unit == null) continue;
                    
                    if (unit.freezeTimer > 0f) {
                        continue;
                    }

                    if (UnitsFreeze.FreezeUnit(unit, this.random, this.info.minFreezeDuration, this.info.maxFreezeDuration, this.info.auraType) == true) {

                        // Only a successful freeze counts toward the skill counter.
                        this.ApplySkillCounter(unit);

                    }
                    
                }
                
            }

        }
    }
}
