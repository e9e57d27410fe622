/*
 * Produces units at a house point each tick, building up fractional amounts in the point's value.
 * PrepareUnitsProducedUnitsCount turns elapsed time into a unit amount after rate multipliers and
 * caps, with CanIncreaseCount as its gate. ProduceUnits then lets a redirect modificator take part
 * of that amount, adds the rest, and tells a defector modificator about each whole unit crossed.
 * The running total and the speed coefficient live in Values inside the battle's current state.
 */
using System.Collections.Generic;
using MW2.Database;
using UnityEngine;

namespace MW2.Gameplay.Modules.Gameplay.PointModules
{
    public class HouseModule : PointInfo.Module
    {
        /// <summary>
        /// Reused buffer that GetModificators fills inside CanIncreaseCount, so the per-tick check
        /// needs no new list.
        /// </summary>
        private readonly List<Database.EnergySkills.Modificators.PointsProductionLimit.Modificator> productionLimitModificators = new List<Database.EnergySkills.Modificators.PointsProductionLimit.Modificator>();
        
        public HouseModule(PointInfo p) : base(p)
        {
        }

        public Values values => Battle.current.currentState.points.Get(pointInfo.index).houseValues;

        public void Init(Database.Map.MapPointsModule.PointInfo info)
        {
        }

        public override void AdvanceTick(float deltaTime)
        {
            base.AdvanceTick(deltaTime);
            ProduceUnits(deltaTime);
        }

        private float PrepareUnitsProducedUnitsCount(float deltaTime)
        {
            var battle = GetBattle();
            var owner = GetOwner();

            var baseModule = pointInfo.baseModule;
            var buildingInfo = baseModule.buildingInfo;
            if (buildingInfo.parameters.increaseTime <= 0)
                return 0;

            if (!CanIncreaseCount())
                return 0;

            var plague = pointInfo.GetFirstOrDefaultModificator<Database.EnergySkills.Modificators.PointsPlague.Modificator>();
            var plagueProductionSpeedCoefficient = plague?.info.productionSpeedCoefficient ?? 1;
            var increaseRate = owner.GetIncreaseRate() * values.productionSpeedCoefficient *
                               battle.parameters.buildings.productionSpeedMultiplier;
            increaseRate *= plagueProductionSpeedCoefficient;
            // Rate is the owner rate times the point coefficient, the battle multiplier and the
            // plague coefficient, which is 1 without plague. Example: increaseTime 2, deltaTime
            // 0.5 and rate 1 give 0.25 units this tick.
            var count = deltaTime / buildingInfo.parameters.increaseTime * increaseRate;
            
            // A neutral owner is capped by its own neutral maximum. Other owners are capped by
            // their remaining unit capacity, never below zero: a limit of 100 with 99.9 units
            // leaves about 0.1.
            if (owner == GetBattle().players.neutral)
            {
                count = Mathf.Min(count, baseModule.values.maxValueNeutral - baseModule.value);
            }
            else
            {
                if (owner.currentUnitsCount + count > owner.GetUnitsMaxCount())
                {
                    count = Mathf.Max(owner.GetUnitsMaxCount() - owner.currentUnitsCount, 0);
                }
            }

            return count;
        }

        private void ProduceUnits(float deltaTime)
        {
            var producedUnitsCount = PrepareUnitsProducedUnitsCount(deltaTime);
            var redirectUnit = GetOwner().redirectProductionModificator;
            
            if (redirectUnit != null)
            {
                producedUnitsCount = redirectUnit.RedirectProduction(pointInfo, producedUnitsCount);
            }
            
            if (producedUnitsCount <= 0)
                return;

            var baseModule = pointInfo.baseModule;
            
            // Whole-unit counts are compared before and after, so fractional production reports
            // OnUnitsProduced only once a boundary is passed: 3.8 plus 0.5 gives 4.3 and reports
            // one unit.
            var lastValueInt = (int)baseModule.value;
            baseModule.value += producedUnitsCount;
            var newValueInt = (int)baseModule.value;

            var intDelta = newValueInt - lastValueInt;
            if (intDelta > 0)
            {
                OnUnitsProduced(intDelta);
            }
            
            // Accumulates the fractional amount; OnOwnerChanged resets it to zero.
            values.producedUnits += producedUnitsCount;
        }

        private void OnUnitsProduced(int count)
        {
            var defector = pointInfo.GetFirstOrDefaultModificator<Database.EnergySkills.Modificators.PointsDefector2.Modificator>();
            if (defector == null)
                return;

            defector.OnUnitsProduced(pointInfo, count);
        }

        /// <summary>
        /// A neutral owner with a non-negative neutral maximum uses that maximum. Otherwise the
        /// base maximum is scaled and rounded up, so 15 times 1.5 gives 23.
        /// </summary>
        public int maxProductionValue
        {
            get
            {
                var battle = GetBattle();
                var baseModule = pointInfo.baseModule;
                if (GetOwner() == GetBattle().players.neutral && baseModule.values.maxValueNeutral >= 0)
                    return baseModule.values.maxValueNeutral;

                return Mathf.CeilToInt(baseModule.maxValue * battle.parameters.buildings.productionLimitMultiplier);
            }
        }

        /// <summary>
        /// Production is refused while the point is disabled or invulnerable, or while it upgrades
        /// into a building with no positive increase time. After that, the lowest limit among
        /// production-limit modificators (int.MaxValue when there are none) and maxProductionValue
        /// bound it. Only the current value is compared, so a tick that passes may carry value a
        /// little past that bound.
        /// </summary>
        public bool CanIncreaseCount()
        {
            var baseModule = pointInfo.baseModule;
            if (baseModule.values.isDisabled)
                return false;
            if (pointInfo.ContainsModificator<Database.EnergySkills.Modificators.PointsInvulnerability.Modificator>())
                return false;
            if (baseModule.IsUpgrading() && baseModule.values.upgradeResult.parameters.increaseTime <= 0)
                return false;
            
            pointInfo.GetModificators(productionLimitModificators);
            var maxUnitProductionLimit = int.MaxValue;
            for (int i = 0, iMax = productionLimitModificators.Count; i < iMax; i++)
            {
                var productionLimitModificator = productionLimitModificators[i].info;
                if (productionLimitModificator.maxUnitProductionLimit < maxUnitProductionLimit)
                {
                    maxUnitProductionLimit = productionLimitModificator.maxUnitProductionLimit;
                }
            }
            
            var maxValue = Mathf.Min(maxUnitProductionLimit, maxProductionValue); 
            return baseModule.value < maxValue;
        }

        public override void OnOwnerChanged(Player oldOwner, Player newOwner)
        {
            base.OnOwnerChanged(oldOwner, newOwner);
            values.producedUnits = 0;
        }

        

        /// <summary>
        /// productionSpeedCoefficient starts at 1, so production runs at the normal rate until
        /// something changes it.
        /// </summary>
        public class Values : Extensions.ValuesBase
        {
            public float producedUnits;
            public float productionSpeedCoefficient = 1f;
            
            public void CopyFrom(Values values)
            {
                productionSpeedCoefficient = values.productionSpeedCoefficient;
                producedUnits = values.producedUnits;
            }
        }
    }
}
