/*
 * Turns the first group sent from a held point into a fake group, then ends the skill. While the
 * skill is used, OnUnitsMoved marks the group as fake and sets its needed count from the source
 * point. For viewers where the owner counts as an ally or as the local player, it sets blink and
 * alpha values. For everyone else it sets a fake alpha multiplier of 1.
 */
namespace MW2.Database.EnergySkills.Modificators
{
    using MW2.Gameplay;
    using MW2.Gameplay.Modules;
    using MW2.Gameplay.Modules.Gameplay;
    using MW2.Gameplay.Modules.Routes;
    using MW2.Gameplay.Modules.Units;

    [System.Serializable]
    public class PointsIllusionUnits : SkillPointModificatorInfoBase
    {
        /// <summary>
        /// Also the starting alpha multiplier for allied and own viewers.
        /// </summary>
        public float minAlpha = 0.3f;
        public float maxAlpha = 0.6f;
        public float blinkPeriod = 0.5f;
        
        public override ModificatorBase Create()
        {
            return new Modificator(this);
        }

        public class Modificator : PointsModificatorBase
        {
            private PointsIllusionUnits info;
            
            public Modificator(PointsIllusionUnits infoBase) : base(infoBase)
            {
                this.info = infoBase;
            }
            
            public override ModificatorBase Clone()
            {
                if (base.Clone() is PointsIllusionUnits.Modificator copy)
                {
                    copy.info = this.info;
                    return copy;
                }

                return null;
            }

            public override void OnUnitsMoved(UnitGroup group)
            {
                base.OnUnitsMoved(group);

                // Groups moved while the skill is not in use are left unchanged and do not end it.
                if (this.isUsed == false) return;
                
                group.isFake = true;
                // Truncates the point's value: a point holding 20.6 units gives a needed count of
                // 20.
                group.needCount = (int)group.fromPoint.baseModule.value;

                var battle = Battle.current;
                if (battle.players.CompareMyRelationsToAnyLocal(group.owner, PlayersModule.PlayersFilter.AlliesAndMe) == true)
                {
                    group.fakeAlphaMultiplier = this.info.minAlpha;
                    group.minFakeAlpha = this.info.minAlpha;
                    group.maxFakeAlpha = this.info.maxAlpha;
                    group.fakeBlinkPeriod = this.info.blinkPeriod;
                }
                else
                {
                    group.fakeAlphaMultiplier = 1f;
                }

                // Deactivating here limits the illusion to one group per use.
                this.skillElement.Deactivate(this);
            }
        }
    }
}
