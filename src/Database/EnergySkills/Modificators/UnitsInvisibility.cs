/*
 * Makes each unit passed in at activation invisible. The base class first attaches the modificator
 * to every modifiable. For each one that is a Unit, this class then calls SetInvisible with
 * invisibilityDuration and this info, adjusts the unit's skill counter and adds one to the
 * battle's affected-units count.
 */
using MW2.Gameplay;
using MW2.Gameplay.Modules.Units;
using System.Collections.Generic;
using MW2.Database.Skills;

namespace MW2.Database.EnergySkills.Modificators {
    public class UnitsInvisibility : SkillUnitsModificatorInfoBase, IModifiableEffectDuration {
        public float alphaValue = 0.5f;

        public float detectedAlphaValue = 0.8f;

        /// <summary>
        /// The default of 100000 seconds is more than 27 hours.
        /// </summary>
        public float invisibilityDuration = 100000f;

        public float fadeoutDuration = 0.5f;
        public float fadeinDuration = 1f;
        public float[] fadeinSteps = new float[] { 0.25f, 0.5f, 0.75f };

        public override ModificatorBase Create() {
            return new Modificator(this);
        }

        public class Modificator : UnitsModificatorBase {

            public Modificator(UnitsInvisibility info) : base(info) {
                this.info = info;
            }

            public UnitsInvisibility info {
                get; private set;
            }

            /// <summary>
            /// If the base refuses activation, it returns false before any unit is touched.
            /// </summary>
            public override bool OnActivate(IEnumerable<IModifiable> modifiable) {
                if (base.OnActivate(modifiable) == false) {
                    return false;
                }

                var enumerator = modifiable.GetEnumerator();
                while (enumerator.MoveNext() == true) {
                    var unit = enumerator.Current as Unit;
                    if (unit == null) {
                        continue;
                    }
                    
                    unit.SetInvisible(this.info.invisibilityDuration, this.info);
                    this.ApplySkillCounter(unit);
                    Battle.current.skills.AddAffectedUnitsCount(1);
                }

                return true;
            }

            /// <summary>
            /// info has a private setter, so Clone sets it explicitly and the clone uses the same
            /// settings object.
            /// </summary>
            public override ModificatorBase Clone() {
                Modificator mod = base.Clone() as Modificator;
                if (mod == null) {
                    return null;
                }
                
                mod.info = info;
                return mod;
            }
        }

        /// <summary>
        /// The effect duration maps onto invisibilityDuration. The From and To values are plain
        /// stored properties.
        /// </summary>
        public float effectDuration {
            get { return this.invisibilityDuration;}
            set { this.invisibilityDuration =  value; }
        }
        public float effectDurationFromValue { get; set; }
        public float effectDurationToValue { get; set; }
    }
}
