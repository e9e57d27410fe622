/*
 * Race configuration: per-player-color colors and skin assets, plus audio states for game events.
 * Every query taking a PlayerColor finds its ColorItem by using the enum value as an index into
 * colors, then forwards to the SkinsInfo copy that item holds. Loading has a set order: OnLoad
 * hands the 24 audio loaders and then the color item's loader to ME.Utilities.CallInSequence with
 * the caller's callback. OnLoadLate then passes map data to the skins and releases the source
 * asset, and OnUnload frees the audio and every color item. Skin queries need OnLoad to have
 * finished for that color.
 */
namespace MW2.Database {

    using UI;
    using UnityEngine;
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Plugins.GameData;
    using MW2.Gameplay;
    using MW2.Gameplay.Modules.Gameplay;
    using MW2.Managers;
    using System.Collections.Generic;
    using System.Linq;

    public class RaceInfo : DatabaseServerItemInfo<RaceInfo>, IRaceInfo, IManualEvent {

        /// <summary>
        /// Each race takes its own bit so several can share one byte, e.g. Race1 | Race3 is 5; None
        /// is 0.
        /// </summary>
        [System.Flags]
        public enum Race : byte {

            None,
            Race1 = 1 << 0,
            Race2 = 1 << 1,
            Race3 = 1 << 2,
            Race4 = 1 << 3,

        }

        /// <summary>
        /// The numeric value is also the index into colors used by GetItem, so colors is expected
        /// to list one entry per value in this order, Neutral at 0 through Orange at 4.
        /// </summary>
        public enum PlayerColor : byte {

            Neutral,
            Red,
            Blue,
            Green,
            Orange

        }

        public enum Side : byte {
            
            Left,
            Right,

        }
        
        /// <summary>
        /// Colors and skin asset for one player color. The loaded SkinsInfo lives in skinsInfoTemp
        /// and every skin query below dereferences it, so those queries need OnLoad to have
        /// completed first.
        /// </summary>
        [System.Serializable]
        public class ColorItem : IResourceReference {

            [Header("Key")]
            public PlayerColor playerColor;

            [Header("Colors")]
            public Color textColor;
            public Color backColor;
            public Color deathColor;
            public Color selectionColor;

            [Header("Data")]
            [ResourceParameters(ResourceBase.ControlType.None)]
            public ResourceAuto skinsInfoResource;
            /// <summary>
            /// Not serialized, so it starts null in saved data and stays null until OnLoad
            /// instantiates the asset.
            /// </summary>
            [System.NonSerialized]
            private SkinsInfo skinsInfoTemp;

            public void ResetToDefault() {}
            
            /// <summary>
            /// This and the following skin queries pass their arguments straight to the loaded
            /// SkinsInfo.
            /// </summary>
            public sbyte GetMaxWeaponLevel(HeroInfo heroInfo, int skinIndex) {
                return this.skinsInfoTemp.GetMaxWeaponLevel(heroInfo, skinIndex);
            }

            public ResourceAuto GetWinBackground(HeroInfo heroInfo, int skinIndex) {
                return this.skinsInfoTemp.GetWinBackground(heroInfo, skinIndex);
            }

            public Sprite GetSoul(HeroInfo heroInfo, int skinIndex, int index)
            {
                return this.skinsInfoTemp.GetSoul(heroInfo, skinIndex, index);
            }

            public UnitInfo GetUnitInfo(HeroInfo heroInfo, int skinIndex) {
                return this.skinsInfoTemp.GetUnitInfo(heroInfo, skinIndex);
            }

            public WeaponInfo GetWeaponInfo(HeroInfo heroInfo, int skinIndex, int level) {
                return this.skinsInfoTemp.GetWeaponInfo(heroInfo, skinIndex, level);
            }
            
            public SkillEffectInfo GetSkillEffectInfo(HeroInfo heroInfo, int skinIndex) {
                return this.skinsInfoTemp.GetSkillEffectInfo(heroInfo, skinIndex);
            }

            public int GetMaxBuildingLevel(HeroInfo heroInfo, int skinIndex, PointInfo.Type type) {
                return this.skinsInfoTemp.GetMaxBuildingLevel(heroInfo, skinIndex, type);
            }

            public BuildingInfo[] GetBuildings(HeroInfo heroInfo, int skinIndex) {
                return this.skinsInfoTemp.GetBuildings(heroInfo, skinIndex);
            }

            public BuildingInfo GetBuildingInfo(HeroInfo heroInfo, int skinIndex, PointInfo.Type type, int level) {
                return this.skinsInfoTemp.GetBuildingInfo(heroInfo, skinIndex, type, level);
            }
            
            public void OnLoad(RaceInfo raceInfo, Player[] players, HeroInfo heroInfo, int skinIndex, int skinBuildingIndex, System.Action callback) {

                // Already loaded: the callback runs at once, without reloading the asset or
                // calling OnLoad on the skins again.
                if (this.skinsInfoTemp != null) {

                    if (callback != null) callback();

                } else {

                    // This item is passed as the owner of the load, and the same owner is used
                    // when OnLoadLate unloads it; the resource's own async flag picks asynchronous
                    // loading.
                    WindowSystemResources.LoadRefCounter<SkinsInfo>(this, this.skinsInfoResource, (asset) => {

                        // Checked again inside the completion because two OnLoad calls made before
                        // the first completes both reach this point; the first instantiates and
                        // resets the copy, the second reuses it.
                        if (this.skinsInfoTemp == null) {

                            this.skinsInfoTemp = Instantiator.Instantiate(asset, true);
                            this.skinsInfoTemp.ResetToDefault();

                        }

                        // Runs on every completion, passing the caller's callback on so the skins
                        // can finish their own loading before it is invoked.
                        this.skinsInfoTemp.OnLoad(raceInfo, players, heroInfo, skinIndex, skinBuildingIndex, callback);

                    }, () => {}, this.skinsInfoResource.async);

                }

            }

            /// <summary>
            /// Needs skinsInfoTemp from OnLoad. After the skins receive the map data, this item's
            /// hold on the source asset is released; the instantiated copy stays until OnUnload.
            /// </summary>
            public void OnLoadLate(MapBaseInfo mapInfo, HeroInfo heroInfo, int skinIndex, int skinBuildingIndex) {
               
               this.skinsInfoTemp.OnLoadLate(mapInfo, heroInfo, skinIndex, skinBuildingIndex);
               
                WindowSystemResources.Unload(this, this.skinsInfoResource, false);
                
            }
            
            /// <summary>
            /// Does nothing when nothing was loaded; otherwise the skins unload, the copy is
            /// destroyed and the field cleared, so a later OnLoad loads again.
            /// </summary>
            public void OnUnload() {

                if (this.skinsInfoTemp != null) {
                    this.skinsInfoTemp.OnUnload();
                    Instantiator.Destroy(this.skinsInfoTemp);
                    this.skinsInfoTemp = null;
                }

            }

        }

        // Units go!
        // Units death!
        // Hero/AI catch House!
        // Hero/AI catch Smithy!
        // Hero/AI catch Cave!
        // Hero/AI catch Tower!
        // Hero/AI lost House!
        // Hero/AI lost Smithy!
        // Hero/AI lost Cave!
        // Hero/AI lost Tower!
        // Arrows debuff for Hero!
        // Add Morale Star!
        // Lost Morale Star!
        // Add Morale Star last!
        // Percent of chose for 25 level!
        // Percent of chose for 50 level!
        // Percent of chose for 75 level!
        // Percent of chose for 100 level!
        // Skill Points of hero ready!
        // Lost point for domination
        // Point begin of upgrade
        // Point end of upgrade
        // Start fire on pointtt

        [Header("Race Info")]
        public Race raceType = Race.None;
        
        public Color uiColor;

        public Color uiColor2;

        /// <summary>
        /// Looked up by PlayerColor value as an array index in GetItem, not by each entry's
        /// playerColor field.
        /// </summary>
        public ColorItem[] colors;
        
        /// <summary>
        /// Each audio state is loaded in OnLoad and unloaded in OnUnload; a new state has to be
        /// added to both to be handled.
        /// </summary>
        public AudioManager.State           audioUnitsGo;
        public AudioManager.State           audioUnitDeath;
        public AudioManager.State           audioCatchHouse;
        public AudioManager.State           audioCatchSmithy;
        public AudioManager.State           audioCatchCave;
        public AudioManager.State           audioCatchTower;
        public AudioManager.State           audioLostHouse;
        public AudioManager.State           audioLostSmithy;
        public AudioManager.State           audioLostCave;
        public AudioManager.State           audioLostTower;
        public AudioManager.State           audioShowArrow;
        public AudioManager.State           audioAddMoraleStar;
        public AudioManager.State           audioLostMoraleStar;
        public AudioManager.State           audioAddMoraleStarLast;
        public AudioManager.State           audioPercentChoose25;
        public AudioManager.State           audioPercentChoose50;
        public AudioManager.State           audioPercentChoose75;
        public AudioManager.State           audioPercentChoose100;
        public AudioManager.State           audioSkillReady;
        public AudioManager.State           audioLostPointDomination;
        public AudioManager.State           audioPointUpgradeBegin;
        public AudioManager.State           audioPointUpgradeEnd;
        public AudioManager.State           audioPointFireStart;
        public AudioManager.State           audioPointAttackStart;

        /// <summary>
        /// Resets the base data, then every color item; colors has to be assigned here.
        /// </summary>
        public override void ResetToDefault() {
            base.ResetToDefault();

            for (int i = 0; i < this.colors.Length; ++i) {
                this.colors[i].ResetToDefault();
            }
        }

        public Color GetUIColor() {
            
            return this.uiColor;

        }

        /// <summary>
        /// Like the other color lookups, it falls back when the slot is null: null for assets,
        /// black for colors, 0 for levels.
        /// </summary>
        public ResourceAuto GetWinBackground(HeroInfo heroInfo, int skinIndex, PlayerColor color) {
            var item = this.GetItem(color);
            if (item == null) return null;
            
            return item.GetWinBackground(heroInfo, skinIndex);
        }
        
        public Color GetDeathColor(PlayerColor color) {
            var item = this.GetItem(color);
            if (item == null) return Color.black;
            
            return item.deathColor;
        }

        public Color GetTextColor(PlayerColor color) {
            var item = this.GetItem(color);
            if (item == null) return Color.black;
            
            return item.textColor;
        }

        public Color GetSelectionColor(PlayerColor color) {
            var item = this.GetItem(color);
            if (item == null) return Color.black;

            return item.selectionColor;
        }

        public Color GetBackgroundColor(PlayerColor color) {
            var item = this.GetItem(color);
            if (item == null) return Color.black;

            return item.backColor;
        }

        public UnitInfo GetUnitInfo(HeroInfo heroInfo, int skinIndex, PlayerColor color) {
            var item = this.GetItem(color);
            if (item == null) return null;
            
            return item.GetUnitInfo(heroInfo, skinIndex);
        }

        public WeaponInfo GetWeaponInfo(HeroInfo heroInfo, int skinIndex, PlayerColor color, int level) {
            var item = this.GetItem(color);
            if (item == null) return null;
            
            return item.GetWeaponInfo(heroInfo, skinIndex, level);
        }

        public SkillEffectInfo GetSkillEffectInfo(HeroInfo heroInfo, int skinIndex, PlayerColor color) {
            var item = this.GetItem(color);
            if (item == null) return null;
            
            return item.GetSkillEffectInfo(heroInfo, skinIndex);
        }
        
        public int GetMaxBuildingLevel(HeroInfo heroInfo, int skinIndex, PlayerColor color, PointInfo.Type type) {
            var item = this.GetItem(color);
            if (item == null) return 0;
            
            return item.GetMaxBuildingLevel(heroInfo, skinIndex, type);
        }

        public sbyte GetMaxWeaponLevel(HeroInfo heroInfo, int skinIndex, PlayerColor color) {
            var item = this.GetItem(color);
            if (item == null) return 0;
            
            return item.GetMaxWeaponLevel(heroInfo, skinIndex);
        }

        /// <summary>
        /// Null parameters give null; otherwise the type and level are unpacked for the overload
        /// below.
        /// </summary>
        public BuildingInfo GetBuildingInfo(HeroInfo heroInfo, int skinIndex, PlayerColor color, BuildingParametersInfo buildingParameters) {
            if (buildingParameters == null) return null;
            
            return this.GetBuildingInfo(heroInfo, skinIndex, color, buildingParameters.type, buildingParameters.level);
        }

        public BuildingInfo GetBuildingInfo(HeroInfo heroInfo, int skinIndex, PlayerColor color, PointInfo.Type type, int level) {
            var item = this.GetItem(color);
            if (item == null) return null;
            
            return item.GetBuildingInfo(heroInfo, skinIndex, type, level);
        }

        /// <summary>
        /// Appends to output without clearing it, keeping each building whose parameters
        /// AssetsInstanceMap.IsInstanceOfAny matches against any entry in contains.
        /// </summary>
        public void GetBuildingsListContains(HeroInfo heroInfo, int skinIndex, PlayerColor color, System.Collections.Generic.List<BuildingInfo> output, List<BuildingParametersInfo> contains) {
            var item = this.GetItem(color);
            if (item == null) return;

            var items = item.GetBuildings(heroInfo, skinIndex);
            foreach (var info in items) {
                if (AssetsInstanceMap.IsInstanceOfAny(info.parameters, contains) == true) {
                    output.Add(info);
                }
            }
        }
        
        /// <summary>
        /// Returns null, not an empty sequence, when there is no item. A missing predicate accepts
        /// every building, and the Where filter runs only when the caller enumerates the result.
        /// </summary>
        public System.Collections.Generic.IEnumerable<BuildingInfo> GetBuildingsList(HeroInfo heroInfo, int skinIndex, PlayerColor color, System.Func<BuildingInfo, bool> predicate = null) {
            var item = this.GetItem(color);
            if (item == null) return null;
            predicate = predicate ?? (a => { return true; });
            return item.GetBuildings(heroInfo, skinIndex).Where(predicate);
        }

        /// <summary>
        /// Indexes directly by enum value, so a color beyond the array throws; a null slot returns
        /// null, which callers check.
        /// </summary>
        private ColorItem GetItem(PlayerColor color) {
            return this.colors[(byte)color];
        }

        public void OnLoad(Player[] players, HeroInfo heroInfo, int skinIndex, int skinBuildingIndex, PlayerColor color, System.Action callback) {
			
            // Each step receives an action it forwards to its loader as the continuation. The
            // steps are listed as the 24 audio states and then the color item, and the caller's
            // callback goes to CallInSequence along with them.
            ME.Utilities.CallInSequence<System.Action<System.Action>>(callback, true, (item, c) => item(c),
                                   (action) => this.audioUnitsGo.OnLoad(action),
                                   (action) => this.audioUnitDeath.OnLoad(action),
                                   (action) => this.audioCatchHouse.OnLoad(action),
                                   (action) => this.audioCatchSmithy.OnLoad(action),
                                   (action) => this.audioCatchCave.OnLoad(action),
                                   (action) => this.audioCatchTower.OnLoad(action),
                                   (action) => this.audioLostHouse.OnLoad(action),
                                   (action) => this.audioLostSmithy.OnLoad(action),
                                   (action) => this.audioLostCave.OnLoad(action),
                                   (action) => this.audioLostTower.OnLoad(action),
                                   (action) => this.audioShowArrow.OnLoad(action),
                                   (action) => this.audioAddMoraleStar.OnLoad(action),
                                   (action) => this.audioLostMoraleStar.OnLoad(action),
                                   (action) => this.audioAddMoraleStarLast.OnLoad(action),
                                   (action) => this.audioPercentChoose25.OnLoad(action),
                                   (action) => this.audioPercentChoose50.OnLoad(action),
                                   (action) => this.audioPercentChoose75.OnLoad(action),
                                   (action) => this.audioPercentChoose100.OnLoad(action),
                                   (action) => this.audioSkillReady.OnLoad(action),
                                   (action) => this.audioLostPointDomination.OnLoad(action),
                                   (action) => this.audioPointUpgradeBegin.OnLoad(action),
                                   (action) => this.audioPointUpgradeEnd.OnLoad(action),
                                   (action) => this.audioPointFireStart.OnLoad(action),
                                   (action) => this.audioPointAttackStart.OnLoad(action),
                                   (action) => {

                                       // The color item's skins are the last step. With no item
                                       // the continuation is invoked directly, so the sequence
                                       // still reaches the callback.
                                       var item = this.GetItem(color);
                                       if (item != null) {
                item.OnLoad(this, players, heroInfo, skinIndex, skinBuildingIndex, action);
                                       } else {
                
                action();
                
            }

                });
        }

        /// <summary>
        /// A color with no item gets no late load and its asset reference stays held.
        /// </summary>
        public void OnLoadLate(MapBaseInfo mapInfo, HeroInfo heroInfo, int skinIndex, int skinBuildingIndex, PlayerColor color) {
			
            var item = this.GetItem(color);
            if (item != null) {
                
                item.OnLoadLate(mapInfo, heroInfo, skinIndex, skinBuildingIndex);
                
            }
            
        }

        public void OnUnload() {
			
            // Unloads the same 24 audio states that OnLoad loads.
            this.audioUnitsGo.OnUnload();
            this.audioUnitDeath.OnUnload();
            this.audioCatchHouse.OnUnload();
            this.audioCatchSmithy.OnUnload();
            this.audioCatchCave.OnUnload();
            this.audioCatchTower.OnUnload();
            this.audioLostHouse.OnUnload();
            this.audioLostSmithy.OnUnload();
            this.audioLostCave.OnUnload();
            this.audioLostTower.OnUnload();
            this.audioShowArrow.OnUnload();
            this.audioAddMoraleStar.OnUnload();
            this.audioLostMoraleStar.OnUnload();
            this.audioAddMoraleStarLast.OnUnload();
            this.audioPercentChoose25.OnUnload();
            this.audioPercentChoose50.OnUnload();
            this.audioPercentChoose75.OnUnload();
            this.audioPercentChoose100.OnUnload();
            this.audioSkillReady.OnUnload();
            this.audioLostPointDomination.OnUnload();
            this.audioPointUpgradeBegin.OnUnload();
            this.audioPointUpgradeEnd.OnUnload();
            this.audioPointFireStart.OnUnload();
            this.audioPointAttackStart.OnUnload();
            
            // Unloads every color item, not just the one loaded; items that never loaded skip the
            // work in ColorItem.OnUnload.
            for (int i = 0; i < this.colors.Length; ++i) {

                var item = this.colors[i];
                item.OnUnload();

            }

        }

    }

}
