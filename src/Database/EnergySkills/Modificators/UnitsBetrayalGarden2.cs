/*
 * Permanently hands units in a skill's area to its owner, up to a limit. Every tick, ConvertUnits
 * moves each unit the element's filter returns into an owner group with the same route, found or
 * cloned once per source group in each pass, and counts the unit. When a positive maxCount is
 * reached, the modificator disables itself. Deactivation only stops conversion, and converted
 * units are not moved back.
 */
using System.Collections.Generic;
using MW2.Database.EnergySkills.Filters;
using MW2.Database.EnergySkills.Modificators;
using MW2.Database.Skills;
using MW2.Gameplay;
using MW2.Gameplay.Modules.Gameplay;
using MW2.Gameplay.Modules.Units;
using UnityEngine;

namespace MW2.Database.EnergySkills.Modificators
{
    public class UnitsBetrayalGarden2 : SkillUnitsModificatorInfoBase, IModifiableUnitsCount
    {

        /// <summary>
        /// Any value of 0 or below, such as -1, means no limit. All three units-count properties
        /// read and write this one field and truncate floats; for example, 2.9 becomes 2.
        /// </summary>
        public int maxCount = -1;
        
        public override ModificatorBase Create()
        {
            return new Modificator(this);
        }

        public float effectUnitsCount
        {
	        get => maxCount;
	        set => maxCount = (int)value;
        }

        public float effectUnitsCountFromValue
        {
	        get => maxCount;
	        set => maxCount = (int)value;
        }

        public float effectUnitsCountToValue
        {
	        get => maxCount;
	        set => maxCount = (int)value;
        }
        
        
        public class Modificator : UnitsModificatorBase
        {
            private readonly UnitsBetrayalGarden2 info;
            
            /// <summary>
            /// Conversions summed across all ticks and copied by Clone, so the limit covers the
            /// whole activation.
            /// </summary>
            private int counter;
            private bool isDisabled;
            private readonly Dictionary<UnitGroup, UnitGroup> matchGroups = new Dictionary<UnitGroup, UnitGroup>();
            
            public Modificator(UnitsBetrayalGarden2 info) : base(info)
            {
                this.info = info;
            }
            
            public override ModificatorBase Clone()
            {
                if (!(base.Clone() is Modificator modif))
                    return null;

                modif.counter = counter;
                modif.isDisabled = isDisabled;
                
                return modif;
            }

            public override void AdvanceTick(float deltaTime)
            {
                base.AdvanceTick(deltaTime);
                ConvertUnits();
            }

            private void ConvertUnits()
            {
                if (isDisabled)
                    return;
                
                var objects = element.filter.GetObjects(skillElement, 0f);
                if (objects == null)
                    return;

                matchGroups.Clear();
                for (int i = 0; i < objects.Count; i++)
                {
                    var unit = objects[i] as Unit;
                    if (unit == null)
                        continue;

                    if (!matchGroups.TryGetValue(unit.group, out var units))
                    {
                        units = Battle.current.units.FindGroupWithSameRoute(unit.group, owner) ??
                                                  Battle.current.units.CreateGroupCloneByRoute(unit.group, owner);
                        
                        matchGroups[unit.group] = units;
                        units.closed = true;
                    }
                    
                    unit.group.CutUnit(unit);
                    units.InsertUnit(unit);

                    counter++;
                    
                    Battle.current.skills.AddAffectedUnitsCount(1);

                    // With maxCount 3, the third converted unit brings counter to 3 and fails
                    // counter < 3, so isDisabled is set and the loop ends; the remaining units
                    // stay in their groups.
                    if (info.maxCount <= 0 || counter < info.maxCount)
                        continue;

                    isDisabled = true;
                    break;

                    
                }
                
                
            }

            public override bool OnDeactivate()
            {
                isDisabled = true;

                return base.OnDeactivate();
            }
        }
    }
}
