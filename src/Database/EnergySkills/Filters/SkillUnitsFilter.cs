/*
 * Selects units for a skill by distance from a centre point, with an optional growing radius, an
 * optional ring band and an optional cap on the count. GetObjects and the SkillElement overloads
 * take owner, time and prevTime from the element and end in the list-filling GetUnits, which walks
 * the units of groups passing the owner filter. TestObject applies the same distance rules to one
 * object, with no alliance, fake-group or special-move check, and InRange tests only the fixed
 * inRange. Each distance test is an ellipse whose second radius is the first times the world
 * aspect ratio.
 */
using System;
using System.Collections.Generic;
using MW2.Database.Map;
using MW2.Gameplay;
using MW2.Gameplay.Modules.Units;
using UnityEngine;
using UnityEngine.Serialization;
using Math = MW2.Math;

namespace MW2.Database.EnergySkills.Filters {
   using MW2.Database.Skills;

   [Serializable]
   public class SkillUnitsFilter : SkillRangeFilterBase {
      /// <summary>
      /// A negative ringWidth makes halfWidth negative, so the plain ellipse test is used. A
      /// positive one keeps only a band of that width centred on the current radius: ringWidth 1
      /// around radius 5 covers 4.5 to 5.5.
      /// </summary>
      [Header("Units Filter")]
      [Tooltip("Set -1 to disable ringWidth check.")]
      public float ringWidth = -1;

      /// <summary>
      /// Set -1 to disable maxCount check
      /// </summary>
      public int maxCount = -1;
      /// <summary>
      /// Set -1 to disable rangeProgress.
      /// </summary>
      [Tooltip("Set -1 to disable ring progress.")]
      public float rangeVelocity = -1;

      #region Patch methods

      /// <summary>
      /// Uses the element's mouse position as the centre and never includes fake groups.
      /// </summary>
      public override List<IModifiable> GetObjects(SkillElement skillElement, float timeShift = 0f) {
         return this.GetUnits(skillElement, skillElement.mousePosition, false, timeShift);
      }

      public override List<IModifiable> GetObjects(SkillElement skillElement, Vector2 position, float timeShift = 0f) {
         return this.GetUnits(skillElement, position, false, timeShift);
      }

      #endregion

      /// <summary>
      /// The radius at time t is inRange + rangeVelocity * (t + timeShift) when rangeVelocity is
      /// zero or more, and plain inRange otherwise. For example, inRange 2, rangeVelocity 3, time 1
      /// and prevTime 0.9 give curRange 5 and prevRange 4.7.
      /// </summary>
      public bool TestObject(SkillElement skillElement, Vector2 position, IModifiable modifiable, float timeShift = 0) {
         var curRange = !(this.rangeVelocity >= 0) ? this.inRange : this.inRange + this.rangeVelocity * (skillElement.time + timeShift);
         var halfWidth = this.ringWidth / 2f;
         var prevRange = !(this.rangeVelocity >= 0) ? this.inRange : this.inRange + this.rangeVelocity * (skillElement.prevTime + timeShift);
         return this.TestObject(skillElement, position, modifiable, curRange, halfWidth, prevRange);
      }

      public List<IModifiable> GetUnits(SkillElement skillElement, bool withFakeUnits = false, float timeShift = 0f) {
         return this.GetUnits(skillElement, skillElement.mousePosition, withFakeUnits, timeShift);
      }

      public List<IModifiable> GetUnits(Player owner, Vector2 position, float time = 0, float prevTime = 0, bool withFakeUnits = false, float timeShift = 0f) {
         var result = new List<IModifiable>();
         this.GetUnits(result, owner, position, time, prevTime, withFakeUnits, timeShift);
         return result;
      }

      /// <summary>
      /// Clears targetList before filling it, so a reused list keeps no earlier results. A negative
      /// inRange turns off every distance test and takes all units, limited only by the fake-group,
      /// special-move and maxCount rules.
      /// </summary>
      public void GetUnits(List<IModifiable> targetList, Player owner, Vector2 position, float time = 0, float prevTime = 0, bool withFakeUnits = false, float timeShift = 0f) {
         const bool InEllipse_InHeightProportion = true;
         var groups = Battle.current.units.GetFilteredGroup((group) => {
            return SkillFilterBase.InAlliance(owner, group.owner, this.ownerFilter);
         });

         targetList.Clear();

         var useRange = this.inRange >= 0;
         var curRange = !(this.rangeVelocity >= 0) ? this.inRange : this.inRange + this.rangeVelocity * (time + timeShift);
         var prevRange = !(this.rangeVelocity >= 0) ? this.inRange : this.inRange + this.rangeVelocity * (prevTime + timeShift);
         var halfWidth = this.ringWidth / 2f;

         for (var i = 0; i < groups.Count; ++i) {
            var group = groups[i];
            // Stops before scanning more groups once the cap was reached inside the previous
            // group.
            if (this.maxCount > 0 && targetList.Count >= this.maxCount) break;
            if (group.isFake && withFakeUnits == false) continue;
            // The next link is read before any check, so each continue still moves the walk
            // forward.
            var unit = group.units.first;
            while (unit != null) {
               var nextUnit = unit;
               unit          = unit.next;

               // Units with a special move skill are skipped in every mode.
               if (nextUnit.hasSpecialMoveSkill) continue;

               if (!useRange) {
                  targetList.Add(nextUnit);
                  // maxCount of zero or below means no limit; break stops the current group,
                  // and the group loop then stops as well.
                  if (this.maxCount > 0 && targetList.Count >= this.maxCount) {
                     break;
                  }
               } else if (halfWidth > 0) {
                  var unitIsInCurRange = Math.IsInEllipse(nextUnit.position, position, curRange + halfWidth, (curRange + halfWidth) * Battle.current.parameters.world.aspectRatio) ==
                                         InEllipse_InHeightProportion;
                  if (unitIsInCurRange) {
                     if (curRange - halfWidth <= 0 || !Math.IsInEllipse(nextUnit.position, position, curRange - halfWidth, (curRange - halfWidth) * Battle.current.parameters.world.aspectRatio)) {
                        targetList.Add(nextUnit);
                        if (this.maxCount > 0 && targetList.Count >= this.maxCount) {
                           break;
                        }

                        continue;
                     }
                  }

                  // This catches units the band swept past in one tick. A unit is taken if it was
                  // outside last tick's outer ellipse and is now inside the inner one. With
                  // ringWidth 1, prevRange 4 and curRange 6, a unit standing at distance 5 was
                  // outside 4.5 and is now inside 5.5, so it is taken.
                  if (!Math.IsInEllipse(nextUnit.prevPosition, position, prevRange + halfWidth,
                         (prevRange + halfWidth) * Battle.current.parameters.world.aspectRatio)) {
                     // When last tick's outer radius was zero or less, nothing could be inside it,
                     // so the current outer test decides alone.
                     if (prevRange + halfWidth <= 0) {
                        if (unitIsInCurRange) {
                           targetList.Add(nextUnit);
                           if (this.maxCount > 0 && targetList.Count >= this.maxCount) {
                              break;
                           }
                        }
                     } else if (Math.IsInEllipse(nextUnit.position, position, curRange - halfWidth, (curRange - halfWidth) * Battle.current.parameters.world.aspectRatio)) {
                        targetList.Add(nextUnit);
                        if (this.maxCount > 0 && targetList.Count >= this.maxCount) {
                           break;
                        }
                     }
                  }
               } else {
                  // Without a ring, a unit is taken when it is inside the ellipse of the current
                  // radius.
                  if (Math.IsInEllipse(
                         nextUnit.position, position, curRange, curRange * Battle.current.parameters.world.aspectRatio)) {
                     targetList.Add(nextUnit);
                     if (this.maxCount > 0 && targetList.Count >= this.maxCount) {
                        break;
                     }
                  }
               }
            }
         }
      }

      public List<IModifiable> GetUnits(SkillElement skillElement, Vector2 position, bool withFakeUnits = false, float timeShift = 0f) {
         return this.GetUnits(skillElement.owner, position, skillElement.time, skillElement.prevTime, withFakeUnits, timeShift);
      }
      
      /// <summary>
      /// Ignores rangeVelocity and ringWidth: only the fixed inRange counts, and a negative inRange
      /// accepts every position.
      /// </summary>
      public override bool InRange(Vector2 position, Vector2 center) {
         const bool InEllipse_InHeightProportion = true;
         if (this.inRange < 0f) return true;
         return Math.IsInEllipse(position, center, this.inRange, this.inRange * Battle.current.parameters.world.aspectRatio) == InEllipse_InHeightProportion;
      }

      /// <summary>
      /// Uses the same ring and swept-band rules as GetUnits on one object, with explicit radii,
      /// and returns at the first match. A negative inRange returns true before any distance test.
      /// </summary>
      public bool TestObject(SkillElement element, Vector2 position, IModifiable modifiable, float range, float halfWidth, float prevRange) {
         const bool InEllipse_InHeightProportion = true;
         if (this.inRange < 0f) return true;
         // Если внутри внешнего круга
         if (halfWidth > 0) {
            var unitIsInCurRange = Math.IsInEllipse(modifiable.position, position, range + halfWidth, (range + halfWidth) * Battle.current.parameters.world.aspectRatio) == InEllipse_InHeightProportion;
            if (unitIsInCurRange) {
               if (range - halfWidth <= 0 || !Math.IsInEllipse(modifiable.position, position, range - halfWidth, (range - halfWidth) * Battle.current.parameters.world.aspectRatio)) {
                  return true;
               }
            }
            if (!Math.IsInEllipse(modifiable.prevPosition, position, prevRange + halfWidth,
                   (prevRange + halfWidth) * Battle.current.parameters.world.aspectRatio)) {
               if (prevRange + halfWidth <= 0) {
                  if (unitIsInCurRange) {
                     return true;
                  }
               } else if (Math.IsInEllipse(modifiable.position, position, range - halfWidth, (range - halfWidth) * Battle.current.parameters.world.aspectRatio)) {
                  return true;
               }
            }
         } else {
            if (Math.IsInEllipse(
                   modifiable.position, position, range, range * Battle.current.parameters.world.aspectRatio)) {
               return true;
            }
         }

         return false;
      }

      /// <summary>
      /// Applies the same owner filter that GetUnits uses to pick groups.
      /// </summary>
      public bool IsAllianceValid(SkillElement skillElement, UnitGroup group) {
         return SkillFilterBase.InAlliance(skillElement.owner, group.owner, this.ownerFilter);
      }

   }

}
