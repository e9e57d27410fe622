/*
 * Holds flat values for building cost, gift cost and building duration at the skill's points. Each
 * of the modificator's three methods returns its configured value cast to int and never reads its
 * argument. For example, a modifyBuildingCost of 0 turns any incoming cost into 0.
 */
using MW2.Gameplay.Modules.Gameplay;
using MW2.Gameplay.Modules.Units;
using MW2.Gameplay.Modules.Gameplay.PointModules;
using MW2.Gameplay;
using MW2.Database.Skills;
using MW2.Database.Values;
using UnityEngine;

namespace MW2.Database.EnergySkills.Modificators
{
    public class PointsFastConvert : SkillPointModificatorInfoBase
    {
        public float modifyBuildingCost = 0f;
        public float giftCost = 0f;
        public float modifyBuildingDuration = 1f;
        
        public override ModificatorBase Create()
        {
            return new Modificator(this);
        }

        public class Modificator : PointsModificatorBase
        {
            public readonly PointsFastConvert info;

            public Modificator(PointsFastConvert info) : base(info)
            {
                this.info = info;
            }

            public int ModifyBuildingCost(int cost)
            {
                return (int)this.info.modifyBuildingCost;
            }

            /// <summary>
            /// The cast truncates, so a giftCost of 2.7 comes back as 2.
            /// </summary>
            public int ModifyGiftCost(int cost)
            {
                return (int)this.info.giftCost;
            }

            public float ModifyBuildingDuration(float time)
            {
                return (int)this.info.modifyBuildingDuration;
            }
        }
    
    }
}
