/*
 * Cancels active effects across the whole battle. Use first deactivates every modificator of every
 * energy-spending skill element that belongs to a non-neutral owner. This covers all entries in
 * the skills module, not only the targeted players. It then removes fake unit groups and resets
 * per-unit effect state in the remaining groups.
 */
using System.Collections.Generic;
using System.Linq;
using MW2.Gameplay;
using MW2.Gameplay.Modules;
using MW2.Gameplay.Modules.Units;

namespace MW2.Database.EnergySkills.Modificators
{
    public class PlayersDespell : SkillUnitsModificatorInfoBase
    {
        public class Modificator : PlayersModificatorBase
        {
            public Modificator(SkillModificatorInfoBase infoBase)
                : base(infoBase)
            {
            }

            protected override bool Use()
            {
                if (!base.Use())
                {
                    return false;
                }
                ME.SimpleDictionary<Player, SkillsModule.SkillItem> skills = Battle.current.skills.items;
                Player neutral = Battle.current.players.neutral;
                for (int i = 0; i < skills.Count; i++)
                {
                    SkillsModule.SkillItem playerSkills = skills.GetValueAt(i);
                    List<SkillItem> skillItems = playerSkills.skillItems;
                    for (int j = 0; j < skillItems.Count; j++)
                    {
                        // Only energy-spending elements are touched, and those owned by the
                        // neutral player keep their modificators.
                        List<SkillElement> list = skillItems[j].elements.Where((SkillElement x) => x.element.isSpendsEnergy).ToList();
                        for (int k = 0; k < list.Count; k++)
                        {
                            SkillElement skillElement = list[k];
                            if (skillElement.owner == neutral)
                            {
                                continue;
                            }
                            // Taken as a snapshot first, because Deactivate may change
                            // skillElement.modificators while it is being walked.
                            List<ModificatorBase> activeModificators = skillElement.modificators.ToList();
                            for (int l = 0; l < activeModificators.Count; l++)
                            {
                                skillElement.Deactivate(activeModificators[l]);
                            }
                        }
                    }
                }
                UnitGroup nextGroup = Battle.current.units.groups.first;
                while (nextGroup != null)
                {
                    UnitGroup unitGroup = nextGroup;
                    // The next group is read before the current one may be removed from the list.
                    nextGroup = nextGroup.next;
                    if (unitGroup.isFake)
                    {
                        // Fake groups are cleaned and removed entirely instead of being reset.
                        unitGroup.Clean(true);
                        Battle.current.units.RemoveGroup(unitGroup);
                        continue;
                    }
                    for (Unit unit = unitGroup.units.first; unit != null; unit = unit.next)
                    {
                        // Each unit gets invisibility off, no freeze time, all three coefficients
                        // back to 1, and its halos cleared.
                        unit.DisableInvisible();
                        unit.freezeTimer = 0f;
                        unit.speedCoefficient = 1f;
                        unit.scaleFactor = 1f;
                        unit.attackCoefficient = 1f;
                        unit.ResetAllHalo();
                    }
                }
                return true;
            }
        }
        public override ModificatorBase Create()
        {
            return new Modificator(this);
        }
    }
}
