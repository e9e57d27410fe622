/*
 * Selects the units of groups passing the owner filter whose zone flags match the zoneType
 * bitmask, on either all of its bits or any of them. There is no distance test: InRange always
 * returns false, startRange is fixed at 0, and the position argument plays no part in matching.
 */
using System;
using System.Collections.Generic;
using MW2.Database.Map;
using MW2.Gameplay;
using MW2.Gameplay.Modules;
using UnityEngine.Serialization;

namespace MW2.Database.EnergySkills.Filters {
   using UnityEngine;

   [Serializable]
   public class SkillZoneFilter : SkillFilterBase {
      [Header("Units Filter")]
      [BitMask(typeof(ZoneType))]
      public ZoneType zoneType;
      public PlayersModule.PlayersFilter ownerFilter;
      public ZoneMatchType matchType;

      public enum ZoneMatchType {
         Any,
         All,
      }

      /// <summary>
      /// Reads as 0 and discards any assigned value.
      /// </summary>
      public override float startRange {
         get => 0;
         set {}
      }

      #region Patch methods

      /// <summary>
      /// Fake groups are excluded and timeShift is ignored.
      /// </summary>
      public override List<Skills.IModifiable> GetObjects(SkillElement element, float timeShift = 0f) {
         return this.GetUnits(element, element.mousePosition);
      }

      public override List<Skills.IModifiable> GetObjects(SkillElement element, Vector2 position, float timeShift = 0f) {
         return this.GetUnits(element, position);
      }

      public override bool InRange(Vector2 position, Vector2 center) {
         return false;
      }

      #endregion

      public List<Skills.IModifiable> GetUnits(SkillElement element, Vector2 position, bool withFakeUnits = false) {
         var groups = Battle.current.units.GetFilteredGroup(group => SkillFilterBase.InAlliance(element.owner, group.owner, this.ownerFilter) == true);
         var result = new List<Skills.IModifiable>();
         for (int i = 0; i < groups.Count; ++i) {
            var group = groups[i];
            if ( group.isFake && withFakeUnits == false ) continue;
            var unit = group.units.first;
            while ( unit != null ) {
               var nextUnits = unit;
               unit = unit.next;

               // With zoneType bits 0110, a unit in zone 0100 passes Any but not All. A zoneType
               // of 0 makes All accept every unit and Any accept none.
               switch (this.matchType) {
                  case ZoneMatchType.All:
                     if ((nextUnits.zone & this.zoneType) == this.zoneType) {
                        result.Add(nextUnits);
                     }
                     break;
                  case ZoneMatchType.Any:
                     if ((nextUnits.zone & this.zoneType) != 0) {
                        result.Add(nextUnits);
                     }

                     break;
               }
            }
         }   
         return result;
      }

   }

}
