/*
 * Blinds towers and marks units for a skill. On Use, each tower returned by blindBuildingFilter
 * has its blind counter raised and is remembered; OnDeactivate lowers each remembered counter
 * once, pairing every raise with one lowering. On every tick, before the base tick runs, units
 * that pass the element's SkillUnitsFilter are flagged as in a blind spot. Those whose owner
 * relation also matches applySpeedTo get the speed coefficient too.
 */
using System.Collections.Generic;
using MW2.Database.EnergySkills.Filters;
using MW2.Database.Skills;
using MW2.Gameplay;
using MW2.Gameplay.Modules.Gameplay;
using MW2.Gameplay.Modules;
using MW2.Gameplay.Modules.Units;
using UnityEngine;

namespace MW2.Database.EnergySkills.Modificators {
   public class PositionBlindTowers : SkillPlaceHolderModificatorInfoBase, IModifiableUnitsSpeed {
      public SkillFilterBase blindBuildingFilter;
      public PlayersModule.PlayersFilter applySpeedTo = PlayersModule.PlayersFilter.EnemiesAndNeutral;
      public float unitsSpeedCoefficient = 0.7f;

      public virtual bool CheckModifiable(IEnumerable<IModifiable> modifiable) => true;

      public class Modificator : ModificatorBase {

         private readonly PositionBlindTowers info;

         public Modificator(PositionBlindTowers info) : base(info) {
            this.info       = info;
         }

         private List<PointInfo> affectedPoints = new List<PointInfo>();

         public override ModificatorBase Clone() {
            // The clone gets its own list holding the same points, so clearing one list leaves the
            // other intact.
            if ((base.Clone() is Modificator clone) == false) return null;
            
            clone.affectedPoints = new List<PointInfo>(this.affectedPoints);
            
            return clone;
         }

         protected override bool Use() {
            if (base.Use() == false) return false;
            // Clears the list first, so it holds only the towers raised by this call.
            this.affectedPoints.Clear();
            
            var towersInRange = this.info.blindBuildingFilter.GetObjects(this.skillElement);
            for (var i = 0; i < towersInRange.Count; ++i) {
               // Objects that are not PointInfo are skipped and not recorded.
               var point = towersInRange[i] as PointInfo;
               if (point == null) continue;
               point.towerModule.values.blindCounter++;
               this.affectedPoints.Add(point);
            }
            
            return true;
         }

         public override bool OnDeactivate() {
            if (base.OnDeactivate() == false) return false;

            // Clearing after lowering keeps a second deactivation from lowering the same points
            // again.
            if (this.affectedPoints != null) {
               for (int i = 0; i < this.affectedPoints.Count; i++) {
                  this.affectedPoints[i].towerModule.values.blindCounter--;
               }

               this.affectedPoints.Clear();
            }

            return true;
         }

         public override void AdvanceTick(float deltaTime) {
            this.TestUnits();
            
            base.AdvanceTick(deltaTime);
         }

         private void TestUnits() {
            // Does nothing unless the element's filter is a SkillUnitsFilter, since the radius and
            // ring test comes from it.
            var skillUnitsFilter = this.element.filter as SkillUnitsFilter;
            if (skillUnitsFilter == null) return;

            var skillElement = this.skillElement;
            var playersModule = Battle.current.players;
            var groupList = Battle.current.units.groups;
            // Every group is scanned whatever its owner, so the blind-spot flag reaches all units
            // in range; only the speed change is limited by applySpeedTo.
            for (var groupInfo = groupList.first; groupInfo != null; groupInfo = groupInfo.next) {
               
               var groupOwner = groupInfo.owner;
               var unitList = groupInfo.units;
               var unit = unitList.first;
               while (unit != null) {
                  var nextUnit = unit; unit = unit.next;
                  if (!skillUnitsFilter.TestObject(skillElement, skillElement.mousePosition, nextUnit)) continue;
                  nextUnit.isInBlindSpot = true;
                  if (!playersModule.CompareMyRelations(this.owner, groupOwner, this.info.applySpeedTo)) continue;

                  nextUnit.blindSpotSpeedCoefficient = this.info.unitsSpeedCoefficient;
               }
               
            }
         }
      }

      public override ModificatorBase Create() {
         return new Modificator(this);
      }

      /// <summary>
      /// Reads and writes unitsSpeedCoefficient directly.
      /// </summary>
      public float unitsEffectSpeed {
         get => this.unitsSpeedCoefficient;
         set => this.unitsSpeedCoefficient = value;
      }
   }
}
