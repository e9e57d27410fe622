/*
 * Gathers one skin's weapons, buildings, soul sprites, unit, skill effect and win background from
 * resource containers, and answers level-based lookups on them. ResetToDefault must run before
 * GetWeaponInfo, GetBuildingInfo and GetMaxBuildingLevel, because those methods read caches that
 * start empty and are filled only there. OnLoad starts the asset loads as a chain of callbacks and
 * hands the caller's callback to the last stage. OnLoadLate passes map data to each building, and
 * OnUnload releases every asset that was loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ME;
using MW2.Gameplay;
using MW2.Gameplay.Modules.AI;
using MW2.Gameplay.Modules.Gameplay;
using MW2.Gameplay.Scene;
using UnityEngine;
using UnityEngine.UI.Windows;

namespace MW2.Database
{
    public class SkinInfo : DatabaseItem<SkinInfo>
    {

        public ResourceAuto winBackgroundResource;

        public ResourcesAutoContainer soulContainer;

        public ResourcesAutoContainer weaponContainer;

        public ResourcesAutoContainer buildingsContainer;

        public ResourceAuto unitResource;

        public ResourceAuto skillEffectResource;

        public BuildingInfo[] buildings { get { return this.buildingsContainer.GetItems<BuildingInfo>(); } set { this.buildingsContainer.SetItems(value); } }

        public WeaponInfo[] weapons { get { return this.weaponContainer.GetItems<WeaponInfo>(); } }

        public Sprite[] soul { get { return this.soulContainer.GetItems<Sprite>(); } }

        public UnitInfo unit { get { return this.unitResource.GetDirectRef<UnitInfo>(); } }

        public SkillEffectInfo skillEffect { get { return this.skillEffectResource.GetDirectRef<SkillEffectInfo>(); } }

        /// <summary>
        /// Holds the buildings grouped by PointInfo.Type cast to byte, with each list sorted by
        /// BuildingInfo.Comparer.
        /// </summary>
        [NonSerialized]
        private SimpleDictionary<byte, List<BuildingInfo>> buildingsByTypeCache = new SimpleDictionary<byte, List<BuildingInfo>>(8);
        
        /// <summary>
        /// Holds one weapon per level; when two weapons share a level, the first one in the array
        /// is kept.
        /// </summary>
        [NonSerialized]
        private readonly Dictionary<int, WeaponInfo> weaponByLevelCache = new Dictionary<int, WeaponInfo>();
        
        /// <summary>
        /// Holds the highest level seen among the weapons; GetWeaponInfo clamps requested levels
        /// down to it.
        /// </summary>
        [NonSerialized]
        private int maxWeaponLevel;

        public override void ResetToDefault() {
            
            base.ResetToDefault();
            
            this.buildingsByTypeCache.Clear();
            foreach (var building in this.buildings) {
                // Adds to the type's list if it exists, or starts a new one-element list, so no
                // cached list is ever empty.
                if (this.buildingsByTypeCache.ContainsKey((byte)building.parameters.type) == true) {
                    this.buildingsByTypeCache[(byte)building.parameters.type].Add(building);
                } else {
                    this.buildingsByTypeCache.Add((byte)building.parameters.type, new List<BuildingInfo>() { building });
                }
            }
            foreach (var kv in this.buildingsByTypeCache) {
                // Sorting gives list position a meaning, because GetBuildingInfo picks by index
                // and not by the building's own level field.
                kv.Value.Sort(new BuildingInfo.Comparer());
            }
            
            this.weaponByLevelCache.Clear();
            foreach (var weapon in this.weapons) {
                if (this.weaponByLevelCache.ContainsKey(weapon.level) == true) continue;
                this.weaponByLevelCache.Add(weapon.level, weapon);
                if (this.maxWeaponLevel < weapon.level) {
                    this.maxWeaponLevel = weapon.level;
                }
            }
            
        }

        public sbyte GetMaxWeaponLevel() {
            
            // Returns the number of weapon entries, not the cached maxWeaponLevel.
            return (sbyte)this.weapons.Length;
            
        }

        public ResourceAuto GetWinBackground() {
            
            return this.winBackgroundResource;
            
        }

        public Sprite GetSoul(int index) {
            
            return this.soul[index];
            
        }
        
        public UnitInfo GetUnitInfo() {
            
            return this.unit;
            
        }

        public WeaponInfo GetWeaponInfo(int level) {
            
            // Callers pass a zero-based level, while the cache is keyed by weapon.level. With
            // levels 1..3, level 0 reads key 1, and level 5 becomes 6, which is clamped to 3.
            // There is no lower clamp, so a key with no weapon returns null.
            level += 1;
            var clampedWeaponLevel = Mathf.Min(level, this.maxWeaponLevel);
            if (this.weaponByLevelCache.TryGetValue(clampedWeaponLevel, out var result) == true) {
                return result;
            }
            return null;
            
        }
        
        public SkillEffectInfo GetSkillEffectInfo() {
            
            return this.skillEffect;
            
        }

        public int GetMaxBuildingLevel(PointInfo.Type type) {
            
            if (this.buildingsByTypeCache.TryGetValue((byte)type, out var result) == true) {
                // Finds the largest parameters.level in the list. Because max starts at 0, a type
                // whose levels are all negative reports 0, as an unknown type does.
                var maxLevel = 0;
                var max = 0;
                for (int i = 0; i < result.Count; ++i) {
                    maxLevel = result[i].parameters.level;
                    if (maxLevel >= max) {
                        max = maxLevel;
                    }
                }
                return max;
            }
            return 0;

        }

        public BuildingInfo[] GetBuildings() {
            
            return this.buildings;
            
        }

        public BuildingInfo GetBuildingInfo(PointInfo.Type type, int level) {
            
            if (this.buildingsByTypeCache.TryGetValue((byte)type, out var result) == true) {
                // Level is a 1-based position in the sorted list, clamped into range. With 3
                // buildings, level 0 gives index 0 and level 7 gives index 2.
                if (level < 1 || level > result.Count) {
                    level = Mathf.Clamp(level, 1, result.Count);
                }
                return result[level - 1];
            }
            return null;
            
        }

        public void OnLoad(RaceInfo raceInfo, MW2.Gameplay.Player[] players, HeroInfo heroInfo, int skinIndex, int skinBuildingIndex, Action callback) {

            // This is true when any player's hero has a skill whose botSkill is Chicken. The flag
            // is passed to both the skill effect load and the unit load.
            var loadChicken = players.Any(x => x.heroInfo != null && x.heroInfo.skills.Any(y => y.skill.botSkill == AISkillAssistant.SkillType.Chicken) == true);
            
            // The first lambda goes to CallInSequence along with a per-weapon OnLoad step. Inside
            // it, the skill effect, then the unit, then the buildings load, each stage started
            // from the previous stage's callback. The caller's callback is handed to the
            // buildings' sequence.
            ME.Utilities.CallInSequence(() => {
                
                this.skillEffect.OnLoad(loadChicken, () => {
                    
                    this.unit.OnLoad(loadChicken, () => {
                        
                        ME.Utilities.CallInSequence(callback, (building, c) => {

                            building.OnLoad(raceInfo, players, heroInfo, skinBuildingIndex, c);
                            
                        }, this.buildings);

                    });

                });

            }, (weapon, c) => {
                
                weapon.OnLoad(c);
                
            }, this.weapons);
            
        }

        public void OnLoadLate(MapBaseInfo mapInfo, HeroInfo heroInfo, int skinIndex, int skinBuildingIndex) {

            for (int i = 0; i < this.buildings.Length; ++i) {
                this.buildings[i].OnLoadLate(mapInfo, heroInfo, skinBuildingIndex);
            }

        }

        public void OnUnload() {

            // Releases the win background and every asset OnLoad touched. The lookup caches built
            // by ResetToDefault are left as they are.
            this.winBackgroundResource.Unload();

            this.skillEffect.OnUnload();
            this.unit.OnUnload();
            for (int i = 0; i < this.weapons.Length; ++i) {
                this.weapons[i].OnUnload();
            }
            for (int i = 0; i < this.buildings.Length; ++i) {
                this.buildings[i].OnUnload();
            }

        }

    }
}
