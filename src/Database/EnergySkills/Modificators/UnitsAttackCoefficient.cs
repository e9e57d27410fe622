/*
 * Scales the attack coefficient of the units a skill is activated on. The info asset holds a
 * FloatValue and exposes its value, fromValue and toValue as the effect-force properties. The
 * nested Modificator applies the change in OnActivate itself, without waiting for the use delay:
 * it passes each unit's current coefficient through Eval and counts each unit as affected.
 */
using System.Collections.Generic;
using MW2.Database.EnergySkills.Filters;
using MW2.Database.EnergySkills.Modificators;
using MW2.Database.Skills;
using MW2.Database.Values;
using MW2.Gameplay;
using MW2.Gameplay.Modules.Units;
using UnityEngine;

namespace MW2.Database.EnergySkills.Modificators
{

    public class UnitsAttackCoefficient : SkillUnitsModificatorInfoBase, IModifiableEffectForce
    {

        [Header("Attack coefficient")]
        public FloatValue value = new FloatValue();


        public override ModificatorBase Create()
        {
            return new Modificator(this);
        }


        public float effectForce
        {
	        get => value.value;
	        set => this.value.value = value;
        }

        public float effectForceFromValue
        {
	        get => value.fromValue;
	        set => this.value.fromValue = value;
        }
        
        public float effectForceToValue
        {
	        get => value.toValue;
	        set => this.value.toValue = value;
        }


        public class Modificator : UnitsModificatorBase
        {
            public UnitsAttackCoefficient info { get; private set; }
            
            public Modificator(UnitsAttackCoefficient info) : base(info)
            {
                this.info = info;
            }
            
            public override bool OnActivate(IEnumerable<IModifiable> modifiable)
            {
                if (!base.OnActivate(modifiable))
                    return false;

                foreach (var modifiableObject in modifiable)
                {
                    // Modifiables that are not units are skipped and not counted.
                    if (!(modifiableObject is Unit unit))
                        continue;

                    // Eval receives the unit's current coefficient, so any earlier change to it
                    // feeds into this one.
                    unit.attackCoefficient = info.value.Eval(unit.attackCoefficient);
                    ApplySkillCounter(unit);
                    
                    Battle.current.skills.AddAffectedUnitsCount(1);
                }
                
                return true;
            }

            public override ModificatorBase Clone()
            {
                var mBase = base.Clone();
                if (!(mBase is Modificator modificator))
                    return null;

                // After base.Clone has built the copy through the factory, the copy's info is set
                // again from this instance.
                modificator.info = info;
                return modificator;
            }
        }
    }
}
