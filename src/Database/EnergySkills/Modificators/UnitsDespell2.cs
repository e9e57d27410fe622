/*
 * Removes skill effects around the cast point in one step when the skill is used. It resets state
 * on units picked by the element's filter. At points picked by pointsFilter, it deactivates point
 * modificators from low skill slots that are owned by non-neutral players. It also deactivates
 * non-neutral, energy-spending skill elements that carry a placeholder modificator and whose
 * target lies within pointsFilter's range of this cast.
 */
using System.Collections.Generic;
using System.Linq;
using MW2.Database.Skills;
using MW2.Gameplay;
using MW2.Gameplay.Modules.Gameplay;
using MW2.Gameplay.Modules.Units;

namespace MW2.Database.EnergySkills.Modificators {

    public class UnitsDespell2 : SkillUnitsModificatorInfoBase {

        /// <summary>
        /// Highest skill slot index whose point modificators are removed; modificators from higher
        /// slots are left alone.
        /// </summary>
        [UnityEngine.Header("Parameters")]
        public int skillMaxSlotId;

        /// <summary>
        /// Picks the points to clear and also decides which placeholder casts are near enough. When
        /// it is null, neither points nor placeholders are touched.
        /// </summary>
        public Filters.SkillFilterBase pointsFilter;
        
        public override ModificatorBase Create() {
            return new Modificator(this);
        }

        public class Modificator : PlayersModificatorBase {

            private UnitsDespell2 info;

            public Modificator(UnitsDespell2 infoBase) : base(infoBase) {
                this.info = infoBase;
            }

            protected override bool Use() {
                
                if (base.Use() == false) return false;

                this.DespelUnits();
                this.DespelPoints();
                this.DespelPlaceholders();
                
                return true;
            }

            private void DespelPoints() {

                var filter = this.info.pointsFilter;
                if (filter == null) return;

                var neutral = Battle.current.players.neutral;

                var modificators = new List<PointsModificatorBase>();
                var items = filter.GetObjects(this.skillElement, 0f);
                for (int i = 0; i < items.Count; i++) {
                    var point = items[i] as PointInfo;
                    // Keeps modificators from slots up to skillMaxSlotId that the neutral player
                    // does not own; each one is deactivated only for this point.
                    point.GetModificators(modificators, modificator => {
                        return modificator.skillElement.skillItem.slotIndex <= this.info.skillMaxSlotId && modificator.owner != neutral;
                    });
                    for (int j = 0; j < modificators.Count; j++) {
                        modificators[j].DeactivateByPoint(point);
                    }
                }
            }
            
            private void DespelUnits() {

                var filter = this.element.filter as Filters.SkillUnitsFilter;
                if (filter == null) return;

                var items = filter.GetUnits(this.skillElement, this.skillElement.mousePosition, true, 0f);
                if (items == null) return;

                // Only negative halos are reset.
                var haloEffectTypes = new List<SkillEffectInfo.EffectType> { SkillEffectInfo.EffectType.Negative, };
                
                for (int i = 0; i < items.Count; i++) {
                    
                    var unit = items[i] as Unit;
                    if (unit == null) continue;

                    // Puts unit state back to defaults: visible, not frozen, and with speed, scale
                    // and attack coefficients at 1.
                    unit.DisableInvisible();
                    unit.freezeTimer = 0f;
                    unit.speedCoefficient = 1f;
                    unit.scaleFactor = 1f;
                    unit.attackCoefficient = 1f;
                    unit.ResetAllHalo(haloEffectTypes);

                    // Fake units are also handed to their group's OnKill after the reset.
                    if (unit.isFake) {
                        unit.group.OnKill(unit);
                    }
                }
                
            }

            private void DespelPlaceholders() {

                var skills = Battle.current.skills.items;
                var neutral = Battle.current.players.neutral;
                var mousePosition = this.skillElement.mousePosition;

                for (int i = 0; i < skills.Count; i++) {

                    var skill = skills.GetValueAt(i);
                    var skillItems = skill.skillItems;
                    for (int j = 0; j < skillItems.Count; j++) {
                        
                        // Only elements that spend energy are considered. This ToList and the
                        // later one on modificators give copies, so the loops run over snapshots
                        // even if Deactivate changes the originals.
                        var elements = skillItems[j].elements.Where(x => x.element.isSpendsEnergy == true).ToList();
                        for (int k = 0; k < elements.Count; k++) {
                            
                            SkillElement element = elements[k];
                            
                            if (element.owner == neutral) continue;

                            var modificators = element.modificators.ToList();
                            for (int l = 0; l < modificators.Count; l++) {
                                
                                var modificator = modificators[l];

                                // Only placeholder-type modificators mark an element for removal.
                                var placeholder = modificator.infoBase as SkillPlaceHolderModificatorInfoBase;
                                if (placeholder == null) continue;

                                // Range is measured between that element's own target position and
                                // this cast's position.
                                if (this.info.pointsFilter == null || this.info.pointsFilter.InRange(element.mousePosition, mousePosition) == false) {

                                    continue;

                                }

                                element.Deactivate();

                            }

                        }
                        
                    }
                    
                }
                
            }

        }

    }

}
