/*
 * Raises smithy levels in a skill's area. The info asset holds the increase and a points filter
 * whose inRange is exposed as effectRange. Once its use delay runs out, the nested Modificator
 * adds the increase to the base module of every point the points filter finds around the mouse and
 * stores those points, and on deactivation it subtracts the increase from the same stored points.
 * After use, every tick also adds the increase to each unit the element's filter returns.
 */
using System.Collections.Generic;
using System.Linq;
using MW2.Database.EnergySkills.Filters;
using MW2.Database.EnergySkills.Modificators;
using MW2.Database.Skills;
using MW2.Gameplay.Modules.Gameplay;
using MW2.Gameplay.Modules.Units;
using UnityEngine;

namespace MW2.Database.EnergySkills.Modificators
{
    public class UnitsAddSmithyLevel : SkillUnitsModificatorInfoBase, IModifiableEffectRange
    {
        public int smithyLevelIncrease;
        
        public SkillFilterBase pointsFilter;

        /// <summary>
        /// Null when pointsFilter is not a SkillPointsFilter; effectRange then throws on get and
        /// set, and AffectOnPoints does nothing.
        /// </summary>
        public SkillPointsFilter concretePointsFilter => pointsFilter as SkillPointsFilter;

        public override ModificatorBase Create()
        {
            return new Modificator(this);
        }

        public float effectRange
        {
	        get => concretePointsFilter.inRange;
	        set => concretePointsFilter.inRange = value;
        }

        public class Modificator : UnitsModificatorBase
        {
            private readonly UnitsAddSmithyLevel info;
            /// <summary>
            /// Points that received the bonus at use, kept so that OnDeactivate takes it from
            /// exactly these points even if the area has moved. Clone gives the copy its own list.
            /// </summary>
            private List<PointInfo> affectedPoints = new List<PointInfo>();

            public Modificator(UnitsAddSmithyLevel info) : base(info)
            {
                this.info = info;
            }

            public override void AdvanceTick(float deltaTime)
            {
                base.AdvanceTick(deltaTime);
                UpdateEffect();
            }

            public override ModificatorBase Clone()
            {
                if (!(base.Clone() is Modificator modif))
                    return null;

                modif.affectedPoints = affectedPoints.ToList();
                
                return modif;
            }

            private void UpdateEffect()
            {
                if (!isUsed)
                    return;
                
                var filter = element.filter;
                if (filter == null)
                    return;

                var objects = filter.GetObjects(skillElement, 0);
                if (objects == null)
                    return;

                for (var i = 0; i < objects.Count; i++)
                {
                    var unit = objects[i] as Unit;
                    if (unit == null)
                        continue;
                    
                    // The int increase is cast to sbyte unchecked, so values outside -128 to 127
                    // wrap; for example, 130 becomes -126.
                    unit.additionalSmithyLevel += (sbyte)info.smithyLevelIncrease;
                }

            }

            protected override bool Use()
            {
                if (!base.Use())
                    return false;

                AffectOnPoints();
                return true;
            }

            public override bool OnDeactivate()
            {
                // Points are restored before base deactivation; if Use never ran, the list is
                // empty and nothing is subtracted.
                DeaffectOnPoints();
                return base.OnDeactivate();
            }

            private void AffectOnPoints()
            {
                var pointsFilter = info.concretePointsFilter;
                if (pointsFilter == null)
                    return;

                affectedPoints = pointsFilter.GetPoints(skillElement, skillElement.mousePosition).OfType<PointInfo>().ToList();
                
                for (var i = 0; i < affectedPoints.Count; i++)
                {
                    affectedPoints[i].baseModule.additionalSmithyLevel += (sbyte)info.smithyLevelIncrease;
                }
            }

            private void DeaffectOnPoints()
            {
                for (var i = 0; i < affectedPoints.Count; i++)
                {
                    affectedPoints[i].baseModule.additionalSmithyLevel -= (sbyte)info.smithyLevelIncrease;
                }
            }
        }
    }
}
