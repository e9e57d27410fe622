/*
 * Temporarily hands units in a skill's area to its owner. On every tick after the base
 * AdvanceTick, ScanUnits moves each unit the element's filter returns into an owner group with the
 * same route and tags the unit with this modificator's uniqueId. ReturnUnitsToOrigin then sends
 * tagged units that have left the area back to a group of their originOwner. Deactivation stops
 * scanning and returns all tagged units regardless of range. matchGroups maps source groups to
 * target groups and is cleared at the start of each pass, so one target group is found or cloned
 * per source group in each pass.
 */
using System.Collections.Generic;
using System.Linq;
using MW2.Database.EnergySkills.Filters;
using MW2.Database.EnergySkills.Modificators;
using MW2.Database.Skills;
using MW2.Gameplay;
using MW2.Gameplay.Modules.Gameplay;
using MW2.Gameplay.Modules.Units;
using UnityEngine;

namespace MW2.Database.EnergySkills.Modificators
{
    public class UnitsBetrayalGarden : SkillUnitsModificatorInfoBase
    {
        public override ModificatorBase Create()
        {
            return new Modificator(this);
        }


        public class Modificator : UnitsModificatorBase
        {
            /// <summary>
            /// Set on deactivation; it stops further scans, while ReturnUnitsToOrigin still runs.
            /// </summary>
            private bool isDisabled;
            
            private Dictionary<Player, List<int>> originGroupInfos = new Dictionary<Player, List<int>>();
            private readonly Dictionary<UnitGroup, UnitGroup> matchGroups = new Dictionary<UnitGroup, UnitGroup>();

            public Modificator(SkillModificatorInfoBase infoBase) : base(infoBase)
            {
            }

            public override ModificatorBase Clone()
            {
                var mod = base.Clone() as Modificator;
                if (mod == null)
                    return null;

                mod.originGroupInfos = originGroupInfos
                    .ToDictionary(x => x.Key, x => new List<int>(x.Value));
                
                mod.isDisabled = isDisabled;

                return mod;
            }

            public override void AdvanceTick(float deltaTime)
            {
                base.AdvanceTick(deltaTime);
                ScanUnits();


            }

            private void ScanUnits()
            {
                if (isDisabled)
                    return;
                
                var objects = element.filter.GetObjects(skillElement, 0f);
                if (objects == null)
                    return;

                matchGroups.Clear();
                
                for (var i = 0; i < objects.Count; i++)
                {
                    var unit = objects[i] as Unit;
                    if (unit == null)
                        continue;
                    
                    // Units already tagged by this instance are left in place, so a unit is moved
                    // and counted once for as long as it stays under this modificator.
                    if (unit.betrayalGardenSkillId == uniqueId)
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
                    unit.betrayalGardenSkillId = uniqueId;
                    
                    Battle.current.skills.AddAffectedUnitsCount(1);
                }
                
                ReturnUnitsToOrigin();
            }

            private void ReturnUnitsToOrigin(bool testRange = true)
            {
                if (!(element.filter is SkillUnitsFilter filter))
                    return;
                
                var group = Battle.current.units.groups.first;
                matchGroups.Clear();
                
                // Walks the battle's linked list of groups and reads next before handling each
                // group, and does the same for units, because a moved unit is cut out of the list
                // being walked.
                for (; group != null; )
                {
                    var groupCache = group;
                    group = @group.next;

                    if (groupCache.owner != owner)
                        continue;

                    var unit = groupCache.units.first;
                    for (; unit != null;)
                    {
                        var unitCache = unit;
                        unit = unit.next;
                        
                        if (unitCache.betrayalGardenSkillId != uniqueId)
                            continue;
                        
                        // In a range pass, units the filter still accepts at the mouse position
                        // stay. For example, a tagged unit that walked out of the area fails
                        // TestObject and is sent back.
                        if (testRange && filter.TestObject(skillElement, skillElement.mousePosition, unitCache))
                            continue;

                        if (!matchGroups.TryGetValue(unitCache.group, out var fromGroup))
                        {
                            // The return group belongs to originOwner, not to owner; a group with
                            // the same route is reused, and otherwise a clone by route is made.
                            fromGroup = Battle.current.units.FindGroupWithSameRoute(unitCache.group, unitCache.originOwner);
                            if (fromGroup == null)
                            {
                                fromGroup = Battle.current.units.CreateGroupCloneByRoute(unitCache.group, unitCache.originOwner);
                            }
                            matchGroups[unitCache.group] = fromGroup;
                        }

                        unitCache.DisableInvisible();
                        
                        unitCache.group.CutUnit(unitCache);
                        fromGroup.InsertUnit(unitCache);
                        
                        // Clearing the tag lets a later scan take the unit again if it re-enters
                        // the area.
                        unitCache.betrayalGardenSkillId = -1;
                        
                        
                    }
                }
                
                matchGroups.Clear();
            }

            public override bool OnDeactivate()
            {
                // Scanning is disabled before the final return, so later ticks take no units;
                // testRange false sends back every unit of the owner tagged with this id.
                isDisabled = true;
                
                base.OnDeactivate();
                
                ReturnUnitsToOrigin(false);
                return true;
            }
        }
    }
}
