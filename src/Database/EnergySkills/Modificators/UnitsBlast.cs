/*
 * Pulls units toward target points when the skill is used. The info asset builds a Magnet from
 * magnetData in OnLoad and drops it in OnUnload, so a blast needs a loaded info. On Use, the
 * Modificator takes the points targetFilter finds around the mouse. Each unit from the element's
 * filter that has no magnetInfo yet gets a fresh one aimed at those points in turn.
 */
using System;
using System.Linq;
using MW2.Database.EnergySkills.Filters;
using MW2.Database.EnergySkills.Modificators;
using MW2.Database.Skills;
using MW2.Gameplay;
using MW2.Gameplay.Modules.Gameplay;
using static MW2.Gameplay.Modules.PlayersModule;
using MW2.Gameplay.Modules.Units;
using UnityEngine;

namespace MW2.Database.EnergySkills.Modificators
{
    public class UnitsBlast : SkillUnitsModificatorInfoBase
    {

        public Magnet.MagnetData magnetData;
        public PlayersFilter blastTargetOwner;

        public int potinsCount;
        private Magnet magnet;

        public SkillFilterBase targetFilter;

        public override ModificatorBase Create()
        {
            return new Modificator(this);
        }
        
        public override void OnLoad(Action callback)
        {
            magnet = new Magnet(magnetData);
            base.OnLoad(callback);
        }

        public override void OnUnload()
        {
            magnet = null;
            base.OnUnload();
        }

        public class Modificator : UnitsModificatorBase
        {
            public readonly UnitsBlast info;
            
            public Modificator(UnitsBlast info) : base(info)
            {
                this.info = info;
            }
            protected override bool Use()
            {
                if (!base.Use())
                    return false;
                
                
                Blast();
                return true;
            }

            private void Blast()
            {
                // Nothing happens unless targetFilter is a SkillPointsFilter that yields at least
                // one point.
                var filter = info.targetFilter as SkillPointsFilter;
                if (filter == null)
                    return;

                var points = filter.GetPoints(skillElement, skillElement.mousePosition).OfType<PointInfo>().ToList();
                if (points.Count == 0)
                    return;
                
                var objects = element.filter.GetObjects(skillElement, 0);
                if (objects == null)
                    return;

                var index = 0;
                for (int i = 0; i < objects.Count; i++)
                {
                    var obj = objects[i] as Unit;
                    // Units already held by a magnet are skipped and do not advance the point
                    // index.
                    if (obj == null || obj.magnetInfo != null)
                        continue;
                    
                    var magnetInfo = info.magnet.Allocate();
                    magnetInfo.SetTarget(obj, points[index++]);
                    
                    
                    obj.magnetInfo = magnetInfo;

                    // Targets cycle through the points: with two points and five units, the units
                    // go to points 0, 1, 0, 1 and 0.
                    if (index < points.Count)
                        continue;
                    
                    index = 0;
                }
            }
        }
    }
}
