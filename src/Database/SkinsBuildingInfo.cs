/*
 * Chooses which SkinBuildingInfo applies to a hero and skin index, and forwards view lookup,
 * reset, load and unload to it. GetItem scans the items in array order. OnLoad must run first,
 * because it creates the fallback item wrapping defaultSkinInfo that GetItem returns when nothing
 * matches.
 */
using System;
using MW2.Gameplay.Scene;
using UnityEngine.UI.Windows;

namespace MW2.Database
{
    public class SkinsBuildingInfo : DatabaseItem<SkinsBuildingInfo>
    {

        public ResourceAuto defaultSkinInfoResource;
        public new SkinBuildingInfo defaultSkinInfo { get { return this.defaultSkinInfoResource.GetDirectRef<SkinBuildingInfo>(); } set { this.defaultSkinInfoResource.resourceObject = value; } }

        [Serializable]
        public class Item
        {
            public int skinIndex;
            /// <summary>
            /// These fields are initialised here so the heroInfo and skinInfo properties can
            /// dereference them without a null check.
            /// </summary>
            public ResourceAuto heroInfoResource = new ResourceAuto();
            public new HeroInfo heroInfo { get { return this.heroInfoResource.GetDirectRef<HeroInfo>(); } }
            public ResourceAuto skinInfoResource = new ResourceAuto();
            public SkinBuildingInfo skinInfo { get { return this.skinInfoResource.GetDirectRef<SkinBuildingInfo>(); } set { this.skinInfoResource.resourceObject = value; } }
        }

        public Item[] items;

        private Item defaultItem;

        public PointView GetView(HeroInfo heroInfo, int skinIndex) {
            
            return this.GetItem(heroInfo, skinIndex).skinInfo.GetView();
            
        }

        public override void ResetToDefault() {

            base.ResetToDefault();
            
            this.defaultSkinInfo.ResetToDefault();
            for (int i = 0; i < this.items.Length; ++i) {
                this.items[i].skinInfo.ResetToDefault();
            }

        }

        public Item GetItem(HeroInfo heroInfo, int skinIndex) {

            for (int i = 0; i < this.items.Length; ++i) {
                var item = this.items[i];
                // A negative skinIndex matches any skin index, and a null heroInfo matches any
                // hero; otherwise both must equal the request. For example, with items {skinIndex
                // -1, hero A} and {skinIndex 2, hero null}, a request for hero B with skin 2 skips
                // the first item and returns the second.
                if (item.skinIndex >= 0) {
                    if (item.skinIndex != skinIndex) {
                        continue;
                    }
                }
                if (item.heroInfo != null && item.heroInfo != heroInfo) {
                    continue;
                }
                return item;
            }
            return this.defaultItem;
            
        }

        public void OnLoad(RaceInfo raceInfo, MW2.Gameplay.Player[] players, HeroInfo heroInfo, int skinIndex, Action callback) {

            // The fallback is rebuilt on each load, so it always wraps the current
            // defaultSkinInfo.
            this.defaultItem = new Item() {
                skinInfo = this.defaultSkinInfo
            };
            
            var item = this.GetItem(heroInfo, skinIndex);
            item.skinInfo.OnLoad(raceInfo, players, heroInfo, skinIndex, callback);

        }

        public void OnLoadLate(MapBaseInfo mapInfo, HeroInfo heroInfo, int skinIndex) {
            
            var item = this.GetItem(heroInfo, skinIndex);
            item.skinInfo.OnLoadLate(mapInfo, heroInfo, skinIndex);

        }

        public void OnUnload() {
            
            // Unloads the default skin and every item's skin, not only the one chosen by OnLoad.
            this.defaultSkinInfo.OnUnload();

            for (int i = 0; i < this.items.Length; ++i) {
                this.items[i].skinInfo.OnUnload();
            }

        }

    }
}
