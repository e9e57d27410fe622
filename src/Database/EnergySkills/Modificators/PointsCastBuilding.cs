/*
 * While the skill is active, rebuilds each affected point as a building of another type, or of its
 * own type at a capped level, and records the building each point had before. On deactivation the
 * recorded buildings are put back; while a cast is held, level changes to the point move the
 * recorded building up or down by the same number of levels. OnCaught hands a point's recorded
 * building back early and ends the skill once no cast points remain. The static FindCastInfo does
 * the lookup: the highest-level building of a type, from the owner's race list, that does not
 * exceed a given level.
 */
using System.Collections.Generic;
using System.Linq;
using MW2.Database.Skills;
using MW2.Gameplay;
using MW2.Gameplay.Modules.Gameplay;
using UnityEngine;

namespace MW2.Database.EnergySkills.Modificators {

    public class PointsCastBuilding : SkillPointModificatorInfoBase, IModifiableItemLevel {

        /// <summary>
        /// Target type used when castToType is true; None makes OnActivate refuse to run.
        /// </summary>
        public PointInfo.Type castType;
        /// <summary>
        /// When false, each point keeps its own type and only its level can drop, through
        /// maxCastLevel.
        /// </summary>
        public bool castToType = true;
        /// <summary>
        /// Cap on the level of the cast building; it applies only when above zero, so the default
        /// -1 keeps the point's own level.
        /// </summary>
        public int maxCastLevel = -1;

        public override ModificatorBase Create() {

            return new Modificator(this);
        }
        
        public int itemLevel {
            get => this.maxCastLevel;
            set => this.maxCastLevel = value;
        }

        public new class Modificator : PointsModificatorBase {
            
            public readonly PointsCastBuilding info;

            /// <summary>
            /// Point to the building it had before the cast, used to restore it on deactivation or
            /// in OnCaught.
            /// </summary>
            private Dictionary<PointInfo, BuildingInfo> castedPoints = new Dictionary<PointInfo, BuildingInfo>();
            
            public Modificator(PointsCastBuilding info) : base(info) {

                this.info = info;
            }

            public override ModificatorBase Clone() {

                if (!(base.Clone() is Modificator modificator)) return null;
                // The map is copied so the clone and the source can add and remove casts
                // independently.
                modificator.castedPoints = new Dictionary<PointInfo, BuildingInfo>(this.castedPoints);
                return modificator;
            }

            public override bool OnActivate(IEnumerable<IModifiable> modifiable) {
                
                // Casting to a fixed type of None is refused before the base activation runs, so
                // nothing is applied.
                if (this.info.castToType == true && this.info.castType == PointInfo.Type.None) return false;
                    
                if (base.OnActivate(modifiable) == false) return false;

                // A fresh map is filled and then swapped in at the end, so entries from an earlier
                // activation are dropped rather than merged.
                var toReplace = new Dictionary<PointInfo, BuildingInfo>();
                foreach (var data in modifiable) {

                    var info = data as PointInfo;
                    if (info == null) continue;

                    // Points already of the target type are neither rebuilt nor recorded, so
                    // deactivation leaves them alone.
                    if (this.info.castToType == true && info.baseModule.type == this.info.castType) continue;

                    var castType = this.info.castToType == true ? this.info.castType : info.baseModule.type;
                    // The original building is recorded before Upgrade_INTERNAL replaces it, since
                    // afterwards baseModule holds the cast building.
                    toReplace[info] = info.baseModule.buildingInfo;
                    var castInfo = this.FindCastInfo(info, castType);
                    // The flag is raised only for this one upgrade call and lowered right after
                    // it.
                    info.ignoreSkillDeactivation = true;
                    info.baseModule.Upgrade_INTERNAL(castInfo, info.GetOwner(), 0, 0f, true, true, true);
                    info.ignoreSkillDeactivation = false;

                    info.viewController.instantDespawnOnChangeView = true;
                    
                }
                this.castedPoints = toReplace;
                
                return true;
            }

            public override bool OnDeactivate() {

                // The entries are copied and the map is cleared before any rebuild, so
                // OnBuildingInfoChanged, which looks points up in castedPoints, finds nothing
                // while they are restored.
                var toReplace = this.castedPoints.ToDictionary(x => x.Key, x => x.Value);
                this.castedPoints.Clear();
                foreach(var p in toReplace) {

                    var info = p.Key;
                    info.ignoreSkillDeactivation = true;
                    // With castToType false, the building is looked up again for the point's own
                    // type at the recorded level, not reused; with castToType true, the recorded
                    // building is put back as it was.
                    var castInfo = this.info.castToType == false ? this.FindCastInfo(info, info.baseModule.type, p.Value.parameters.level) : p.Value;
                    info.baseModule.Upgrade_INTERNAL(castInfo, p.Key.GetOwner(), 0, 0f, true, true, true);
                    info.ignoreSkillDeactivation = false;
                    
                    info.viewController.instantDespawnOnChangeView = true;

                }
                return base.OnDeactivate();
            }

            /// <summary>
            /// Does nothing, so a per-point release request leaves this modificator's casts in
            /// place.
            /// </summary>
            public override void DeactivateByPoint(PointInfo point) {
            }

            public override void OnBuildingInfoChanged(PointInfo pointinfo, BuildingInfo oldInfo, BuildingInfo newInfo) {

                base.OnBuildingInfoChanged(pointinfo, oldInfo, newInfo);

                if (this.castedPoints.TryGetValue(pointinfo, out var castedInfo) == false) return;

                // Example: a cast point goes from level 2 to 4, so delta is 2 and the recorded
                // building is stepped up two levels; a drop from 4 to 3 steps it down once.
                var delta = newInfo.parameters.level - oldInfo.parameters.level;
                if (delta == 0) return;

                var deltaTimes = Mathf.Abs(delta);
                var castParams = castedInfo.parameters;
                for (var i = 0; i < deltaTimes; ++i) {

                    var levelInfo = delta >= 0 ? castParams.GetUpgrade() : castParams.GetDowngrade();
                    // Stepping stops early at the first missing upgrade or downgrade, so the level
                    // saturates at the end of the chain.
                    if (levelInfo == null) break;

                    castParams = levelInfo;

                }
                var similarInfo = PointsCastBuilding.Modificator.FindCastInfo(pointinfo.GetOwner(), castParams.level, castParams.type);
                // If no building of that type and level exists for the owner, the old record is
                // kept.
                if (similarInfo == null) return;

                this.castedPoints[pointinfo] = similarInfo;

            }

            private BuildingInfo FindCastInfo(PointInfo currentPointInfo, PointInfo.Type castType, int maxCastLevel = -1) {

                if (this.info.castToType == true && currentPointInfo.baseModule.type == castType) return currentPointInfo.baseModule.buildingInfo;

                var owner = currentPointInfo.GetOwner();
                if (owner == null) return null;

                var player = owner.info;
                if (player == null) return null;
                
                var level = currentPointInfo.baseModule.level;
                // Example: a point at level 3 with info.maxCastLevel 2 uses level 2; with
                // maxCastLevel 0 it uses 3; any explicit maxCastLevel argument of 0 or more, such
                // as 4 from OnDeactivate, is used as given.
                var use = maxCastLevel < 0 ? (this.info.maxCastLevel > 0 ? System.Math.Min(level, this.info.maxCastLevel) : level) : maxCastLevel;
                return Modificator.FindCastInfo(owner, use, castType);
            }

            /// <summary>
            /// Takes the buildings of castType from the player's race list for their hero, skin and
            /// color, and sorts them by level. It returns the last one whose level is not above
            /// level. With levels 1, 2 and 3 and level 2, it stops at the level-3 entry and returns
            /// the level-2 one. If every entry is above level, it returns the lowest. An empty list
            /// gives null.
            /// </summary>
            public static BuildingInfo FindCastInfo(Player player, int level, PointInfo.Type castType) {
                
                var heroInfo = player.heroInfo;
                var list = player.race.GetBuildingsList(heroInfo, player.skinIndex, player.info.color, buildingInfo => {

                    return buildingInfo.parameters.type == castType;

                }).OrderBy(x => x.parameters.level).ToList();
                if (list.Count == 0) return null;

                var maxLevel = level;
                var prev = list[0];
                for (var i = 1; i < list.Count; ++i) {
                    var item = list[i];
                    if (item.parameters.level > maxLevel) return prev;
                    prev = item;
                }
                
                return prev;
            }

            public BuildingInfo OnCaught(PointInfo pointInfo) {

                // For a point this modificator did not cast, the point's current building is
                // returned and nothing changes.
                if (!this.castedPoints.TryGetValue(pointInfo, out var castedBuildingInfo)) return pointInfo.baseModule.buildingInfo;
                this.castedPoints.Remove(pointInfo);

                // Removing the last cast point ends the skill; this point is already out of the
                // map, so only the upgrade below restores it.
                if (this.castedPoints.Count == 0) {

                    this.skillElement.Deactivate();

                }
                
                pointInfo.baseModule.Upgrade_INTERNAL(castedBuildingInfo, pointInfo.GetOwner(), 0, 0f, true, true, false);
                return castedBuildingInfo;
            }

        }

    }
    
}
