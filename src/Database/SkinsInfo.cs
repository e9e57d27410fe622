/*
 * Chooses a hero's SkinInfo by hero and skin index and forwards every query, reset, load and
 * unload to it, so level and index rules are those of SkinInfo. GetItem walks the items in order
 * and falls back to an item wrapping defaultSkinInfo. That fallback exists only between OnLoad and
 * OnUnload; outside that window an unmatched request yields null, and the forwarding getters throw
 * on it.
 */
using System;
using MW2.Gameplay.Scene;
using UnityEngine;
using UnityEngine.UI.Windows;

namespace MW2.Database
{
    public class SkinsInfo : DatabaseItem<SkinsInfo>
    {

        public ResourceAuto defaultSkinResource;
        public new SkinInfo defaultSkinInfo { get { return this.defaultSkinResource.GetDirectRef<SkinInfo>(); } }

        [Serializable]
        public class Item
        {
            public int skinIndex;
            public ResourceAuto heroInfoResource;
            /// <summary>
            /// The setters create the ResourceAuto on first assignment, because these fields have
            /// no initializer.
            /// </summary>
            public new HeroInfo heroInfo { get { return this.heroInfoResource.GetDirectRef<HeroInfo>(); } set {
                    if (this.heroInfoResource == null) this.heroInfoResource = new ResourceAuto();
                    this.heroInfoResource.resourceObject = value; 
                } }
            public ResourceAuto skinInfoResource;
            public SkinInfo skinInfo { get { return this.skinInfoResource.GetDirectRef<SkinInfo>(); } set {
                    if (this.skinInfoResource == null) this.skinInfoResource = new ResourceAuto();
                    this.skinInfoResource.resourceObject = value; 
                } }
        }

        public Item[] items;

        /// <summary>
        /// The fallback for GetItem; OnLoad creates it and OnUnload clears it.
        /// </summary>
        private Item defaultItem;

        public override void ResetToDefault() {

            base.ResetToDefault();
            
            this.defaultSkinInfo.ResetToDefault();
            for (int i = 0; i < this.items.Length; ++i) {
                this.items[i].skinInfo.ResetToDefault();
            }

        }

        public sbyte GetMaxWeaponLevel(HeroInfo heroInfo, int skinIndex) {
            
            // Reports the chosen skin's weapon count.
            return this.GetItem(heroInfo, skinIndex).skinInfo.GetMaxWeaponLevel();
            
        }

        public ResourceAuto GetWinBackground(HeroInfo heroInfo, int skinIndex) {
            
            return this.GetItem(heroInfo, skinIndex).skinInfo.GetWinBackground();
            
        }

        public Sprite GetSoul(HeroInfo heroInfo, int skinIndex, int index) {
            
            return this.GetItem(heroInfo, skinIndex).skinInfo.GetSoul(index);
            
        }
        
        public UnitInfo GetUnitInfo(HeroInfo heroInfo, int skinIndex) {
            
            return this.GetItem(heroInfo, skinIndex).skinInfo.GetUnitInfo();
            
        }

        public WeaponInfo GetWeaponInfo(HeroInfo heroInfo, int skinIndex, int level) {
            
            // Level is zero-based here; SkinInfo adds one and clamps to its highest weapon level.
            return this.GetItem(heroInfo, skinIndex).skinInfo.GetWeaponInfo(level);
            
        }
        
        public SkillEffectInfo GetSkillEffectInfo(HeroInfo heroInfo, int skinIndex) {
            
            return this.GetItem(heroInfo, skinIndex).skinInfo.GetSkillEffectInfo();
            
        }

        public int GetMaxBuildingLevel(HeroInfo heroInfo, int skinIndex, MW2.Gameplay.Modules.Gameplay.PointInfo.Type type) {
        
            return this.GetItem(heroInfo, skinIndex).skinInfo.GetMaxBuildingLevel(type);
        
        }

        public BuildingInfo[] GetBuildings(HeroInfo heroInfo, int skinIndex) {
        
            return this.GetItem(heroInfo, skinIndex).skinInfo.GetBuildings();
        
        }

        public BuildingInfo GetBuildingInfo(HeroInfo heroInfo, int skinIndex, MW2.Gameplay.Modules.Gameplay.PointInfo.Type type, int level) {
        
            return this.GetItem(heroInfo, skinIndex).skinInfo.GetBuildingInfo(type, level);
        
        }

        public Item GetItem(HeroInfo heroInfo, int skinIndex) {

            for (int i = 0; i < this.items.Length; ++i) {
                var item = this.items[i];
                // The requested hero must pass AssetsInstanceMap.IsInstance against the item's
                // hero before the skin check; after that, a negative item skinIndex accepts any
                // skin. When the hero matches but the skin differs, scanning continues, so a later
                // item for the same hero can still match.
                if (AssetsInstanceMap.IsInstance(heroInfo, item.heroInfo) == true) {
                    if (item.skinIndex >= 0) {
                        if (item.skinIndex != skinIndex) {
                            continue;
                        }
                    }
                    return item;
                }
            }
            return this.defaultItem;
            
        }

        public void OnLoad(RaceInfo raceInfo, MW2.Gameplay.Player[] players, HeroInfo heroInfo, int skinIndex, int skinBuildingIndex, Action callback) {
            
            // Built through the skinInfo setter, which creates the ResourceAuto that a new Item
            // lacks.
            this.defaultItem = new Item() {
                skinInfo = this.defaultSkinInfo
            };
    
            var item = this.GetItem(heroInfo, skinIndex);
            // Only the selected skin is loaded, and it receives the caller's callback.
            item.skinInfo.OnLoad(raceInfo, players, heroInfo, skinIndex, skinBuildingIndex, callback);

        }

        public void OnLoadLate(MapBaseInfo mapInfo, HeroInfo heroInfo, int skinIndex, int skinBuildingIndex) {

            var item = this.GetItem(heroInfo, skinIndex);
            item.skinInfo.OnLoadLate(mapInfo, heroInfo, skinIndex, skinBuildingIndex);

        }

        public void OnUnload() {

            // Cleared first, so GetItem returns null for unmatched requests until the next OnLoad.
            this.defaultItem = null;
            
            // Unloads the default skin and every listed skin, not just the one that was loaded.
            this.defaultSkinInfo.OnUnload();

            for (int i = 0; i < this.items.Length; ++i) {
                this.items[i].skinInfo.OnUnload();
            }

        }

    }
}
