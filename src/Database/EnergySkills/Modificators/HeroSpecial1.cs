/*
 * Makes a skill point element the player's special skill. Activating it deactivates the skill
 * element of every modificator of this type found in any element of the same skill item, resets
 * the item's special cooldown and sets the owner's hasSpecialSkill flag. Deactivating clears the
 * flag and resets the cooldown again. A change of the point's type between two different types
 * zeroes the owner's special skill cooldown. The info class is only the factory for the nested
 * Modificator, which keeps its state on the owner and the skill item rather than in fields of its
 * own.
 */
using System;
using System.Collections.Generic;
using MW2.Database.EnergySkills.Filters;
using MW2.Database.EnergySkills.Modificators;
using MW2.Database.Skills;
using MW2.Database.Values;
using MW2.Gameplay;
using MW2.Gameplay.Modules.Gameplay;
using MW2.Gameplay.Modules.Units;
using UnityEngine;
using UnityEngine.UI;

namespace MW2.Database.EnergySkills.Modificators
{

    public class HeroSpecial1 : SkillPointModificatorInfoBase
    {
        public override ModificatorBase Create()
        {
            return new Modificator(this);
        }

        public class Modificator : PointsModificatorBase
        {

            public Modificator(HeroSpecial1 info) : base(info)
            { }

            public override bool OnActivate(IEnumerable<IModifiable> modifiable)
            {
                if (!base.OnActivate(modifiable))
                    return false;

                // Matching modificators are gathered first and deactivated in a second loop, so no
                // Deactivate call runs while the elements' modificator lists are being walked.
                var collect = new List<Modificator>();
                
                for (var j = 0; j < skillElement.skillItem.elements.Count; j++)
                {
                    var element = skillElement.skillItem.elements[j];
                    for (var i = 0; i < element.modificators.Count; i++)
                    {
                        if (!(element.modificators[i] is Modificator modificator))
                            continue;

                        collect.Add(modificator);
                        
                    }
                }

                for (var i = 0; i < collect.Count; i++)
                {
                    Modificator modificator = collect[i];
                    modificator.skillElement.Deactivate();
                }

                skillElement.skillItem.ResetSpecialCooldown();

                owner.hasSpecialSkill = true;
                
                return true;
            }

            public override void OnTypeChanged(PointInfo pointinfo, PointInfo.Type oldType, PointInfo.Type newType)
            {
                base.OnTypeChanged(pointinfo, oldType, newType);

                // A call whose old and new types are equal still reaches the base handler but
                // leaves the cooldown untouched.
                if (oldType == newType)
                    return;
                
                owner.specialSkillCooldown = 0;

            }

            public override bool OnDeactivate()
            {
                if (!base.OnDeactivate())
                    return false;
                
                
                owner.hasSpecialSkill = false;
                skillElement.skillItem.ResetSpecialCooldown();

                return true;
            }

        }
    }
}
