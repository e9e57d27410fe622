/*
 * Shows the building menu for a selected map point, with one button slot per configured Item.
 * UpdateItems pairs each offered BuildingInfo with the menu's owner. Each Item then picks the
 * first building that matches its type, action and level filters, and sets its slot's cost and
 * enabled state. Clicking a slot asks the point's base module to upgrade to that building; on
 * success the screen resets the point and tries to hide the menu. ShowBuildings sets owner and
 * selectedPoint, which UpdateItems and SetProgress read, and Free clears them. A non-None
 * awaitUpgradeType limits which clicked building types are accepted.
 */
namespace MW2.UI.Gameplay.HUD {

    using System.Collections.Generic;
    using System.Linq;
    using ME;
    using MW2.Database;
    using MW2.Database.Input;
    using MW2.Gameplay;
    using MW2.Gameplay.Modules.Gameplay;
    using MW2.Managers;
    using MW2.UI.Input;
    using UI = UnityEngine.UI.Windows;
    using UIC = UnityEngine.UI.Windows.Components;

    public class BuildingMenuComponent : UIC.ListComponent {

        /// <summary>
        /// One menu slot set up in the inspector; its filter fields decide which offered building,
        /// if any, the slot shows.
        /// </summary>
        [System.Serializable()]
        public class Item {

            /// <summary>
            /// Compares the configured level against a candidate building's level in DoFilter.
            /// </summary>
            public enum Condition : byte {

                Equals = 0,
                NotEquals = 1,
                Less = 2,
                Greater = 3,
            
            }

            public PointInfo.Type type;
            public Condition levelCondition;
            /// <summary>
            /// Zero turns level filtering off entirely.
            /// </summary>
            public int level;
            /// <summary>
            /// None matches any building action, and UpgradeToNextLevel also skips the action test;
            /// COOPGift swaps the scan result for the first gift building.
            /// </summary>
            public Action action;
            /// <summary>
            /// When false, a slot with no matching building is hidden instead of being shown
            /// disabled.
            /// </summary>
            public bool visibleIfNotFound = true;
            public BuildingMenuItemComponent item;
            /// <summary>
            /// Building chosen by the last Init call, or null when nothing matched; SetProgress
            /// compares against it.
            /// </summary>
            private BuildingMenuComponent.OwnerBuildingInfo building;
            private UnityEngine.UI.Windows.WindowComponent menuComponent;

            /// <summary>
            /// Must run before Init, because the click handler built in Init reads menuComponent's
            /// state.
            /// </summary>
            public void OnInit(UnityEngine.UI.Windows.WindowComponent component) {

                this.menuComponent = component;
                
                this.item.Setup(component.GetWindow());
                this.item.OnInit();

            }

            /// <summary>
            /// Returns the first building in list order that passes every active test, or null if
            /// none passes.
            /// </summary>
            private BuildingMenuComponent.OwnerBuildingInfo DoFilter(List<BuildingMenuComponent.OwnerBuildingInfo> buildings, List<BuildingMenuComponent.OwnerBuildingInfo> giftBuildings) {

                BuildingMenuComponent.OwnerBuildingInfo building = null;
                foreach (var item in buildings) {

                    if (this.type != PointInfo.Type.None && this.type != item.buildingInfo.parameters.type) continue;
                    if (this.action != Action.None && this.action != Action.UpgradeToNextLevel && this.action != item.buildingInfo.parameters.action) continue;
                    if (this.level != 0) {

                        if (this.levelCondition == Condition.Equals) {

                            if (this.level != item.buildingInfo.parameters.level) continue;

                        } else if (this.levelCondition == Condition.NotEquals) {

                            if (this.level == item.buildingInfo.parameters.level) continue;

                        } else if (this.levelCondition == Condition.Greater) {

                            // Greater keeps buildings below the configured level: with level 3, a
                            // level 2 building passes and levels 3 or 4 are skipped.
                            if (this.level <= item.buildingInfo.parameters.level) continue;

                        } else if (this.levelCondition == Condition.Less) {

                            // Less is the mirror case: with level 3, a level 4 building passes and
                            // levels 3 or lower are skipped.
                            if (this.level >= item.buildingInfo.parameters.level) continue;

                        }

                    }
                        
                    building = item;
                    break;

                }

                // For COOPGift the scan result is discarded; an empty gift list yields null.
                if (this.action == Action.COOPGift) {

                    building = giftBuildings.FirstOrDefault();

                }

                return building;

            }

            /// <summary>
            /// Picks this slot's building, wires the click, works out cost and enabled state, then
            /// shows the slot or hides it.
            /// </summary>
            public void Init(PointInfo selectedPoint, List<OwnerBuildingInfo> buildings, List<OwnerBuildingInfo> giftBuildings, Player newOwner, System.Action<BuildingMenuItemComponent> callback) {

                var cost = 0;
                var enabled = false;

                this.building = this.DoFilter(buildings, giftBuildings);

                if (this.building != null) {

                    this.item.Init(this.building.buildingInfo, this.building.owner, this.action);

                    // Clicks are forwarded only while the menu window is in the Shown state; in
                    // any other state they are ignored.
                    this.item.SetCallback((button) => {

                        if (this.menuComponent.GetComponentState() == UnityEngine.UI.Windows.WindowObjectState.Shown) {

                            AudioManager.Play(AudioManager.StateKey.BuildingMenuClick);

                            callback(button as BuildingMenuItemComponent);

                        }

                    });

                    if (this.action == Action.COOPGift) {

                        cost = this.building.buildingInfo.GetBuildingGiftCost(selectedPoint);

                    } else {

                        cost = this.building.buildingInfo.GetBuildingCost(selectedPoint);

                    }

                    // IsEnabled sets the starting state; the checks below can only zero the cost
                    // and disable the slot, never enable it.
                    enabled = this.building.buildingInfo.IsEnabled(newOwner, selectedPoint.GetValue(), cost);
                    // A target of the same type as the point's current building counts as an
                    // upgrade; otherwise the target type selects the convert rule. Types other
                    // than Tower, House and Smithy keep the IsEnabled result.
                    if (selectedPoint.baseModule.buildingInfo.parameters.type == this.building.buildingInfo.parameters.type) {

                        // Upgrade
                        if (Battle.current.ContainsFlag(BattleFlags.NoUpgrade) == true ||
                            newOwner.enableUpgrades == false ||
                            selectedPoint.HasAllowFlag(PointInfo.AllowType.Upgrade) == false) {

                            cost = 0;
                            enabled = false;

                        }

                    } else if (this.building.buildingInfo.parameters.type == PointInfo.Type.Tower) {

                        // Convert to tower
                        if (Battle.current.ContainsFlag(BattleFlags.NoConvertToTower) == true ||
                            newOwner.enableConvert == false ||
                            selectedPoint.HasAllowFlag(PointInfo.AllowType.Convert) == false) {

                            cost = 0;
                            enabled = false;

                        }

                    } else if (this.building.buildingInfo.parameters.type == PointInfo.Type.House) {

                        // Convert to house
                        if (Battle.current.ContainsFlag(BattleFlags.NoConvertToHouse) == true ||
                            newOwner.enableConvert == false ||
                            selectedPoint.HasAllowFlag(PointInfo.AllowType.Convert) == false) {

                            cost = 0;
                            enabled = false;

                        }

                    } else if (this.building.buildingInfo.parameters.type == PointInfo.Type.Smithy) {

                        // Convert to smithy
                        if (Battle.current.ContainsFlag(BattleFlags.NoConvertToSmithy) == true ||
                            newOwner.enableConvert == false ||
                            selectedPoint.HasAllowFlag(PointInfo.AllowType.Convert) == false) {

                            cost = 0;
                            enabled = false;

                        }

                    } 


                } else {

                    // The item is still initialised with null info, so its hotkey gets this action
                    // and the owner's player index; newOwner must not be null here.
                    cost = 0;
                    enabled = false;

                    // if building is null - we should hide this item
                    this.item.Init(null, newOwner, this.action);
                    if (this.visibleIfNotFound == false) {

                        this.item.Hide();
                        return;

                    }

                }

                // Reached for matched slots and for unmatched ones that stay visible; the latter
                // show as disabled with no cost.
                this.item.SetEnabledState(enabled);
                this.item.SetCost(cost);

                this.item.Show();

            }

            /// <summary>
            /// Only the slot whose building is the same BuildingInfo reference as the argument
            /// updates its progress bar.
            /// </summary>
            public void SetProgress(BuildingInfo buildingInfo, float value, bool immediately) {

                if (this.building == null) return;
                if (this.building.buildingInfo == buildingInfo) {

                    this.item.SetProgress(value, immediately);

                }

            }

            public void SetDisabled() {

                this.item.SetDisabled();

            }

        }

        /// <summary>
        /// Pairs a building with the player who would receive it.
        /// </summary>
        public class OwnerBuildingInfo {

            public Player owner;
            public BuildingInfo buildingInfo;

            public OwnerBuildingInfo(Player owner, BuildingInfo buildingInfo) {

                this.owner = owner;
                this.buildingInfo = buildingInfo;

            }

        }

        /// <summary>
        /// Rebuilt from scratch on every UpdateItems call.
        /// </summary>
        private readonly List<OwnerBuildingInfo> allBuildings = new List<OwnerBuildingInfo>();
        private readonly List<OwnerBuildingInfo> giftBuildings = new List<OwnerBuildingInfo>();

        public Player owner { get; private set; }

        public Item[] items;
        /// <summary>
        /// Exactly one of these backgrounds is turned on, depending on whether the gift list has
        /// entries.
        /// </summary>
        public UnityEngine.GameObject back4icons, back5icons;

        /// <summary>
        /// Binds each slot to this component so each slot's click handler can check the window
        /// state.
        /// </summary>
        public override void OnInit() {
            
            base.OnInit();

            foreach (var item in this.items) {

                item.OnInit(this);

            }

        }

        /// <summary>
        /// None accepts any click; another value restricts clicks to types that share a bit with
        /// it.
        /// </summary>
        public PointInfo.Type awaitUpgradeType { get; private set; }
        public PointInfo selectedPoint { get; private set; }

        /// <summary>
        /// Drops references to the point, owner and building lists between menu openings.
        /// </summary>
        public void Free() {

            this.selectedPoint = null;
            this.owner = null;
            this.allBuildings.Clear();
            this.giftBuildings.Clear();

        }

        /// <summary>
        /// Owner is stored before UpdateItems, because UpdateItems wraps every building with
        /// this.owner.
        /// </summary>
        public void ShowBuildings(Player owner, HUDScreen screen, PointInfo selectedPoint, List<BuildingInfo> buildings) {

            this.selectedPoint = selectedPoint;
            this.owner = owner;
            AudioManager.Play(AudioManager.StateKey.BuildingMenuOpen);

            this.UpdateItems(screen, selectedPoint, buildings);

        }

        /// <summary>
        /// Forwards progress for the building currently on the selected point; selectedPoint must
        /// already be set.
        /// </summary>
        public void SetProgress(HUDScreen screen, float value, bool immediately) {

            foreach (var item in this.items) {

                item.SetProgress(this.selectedPoint.baseModule.buildingInfo, value, immediately);

            }

        }

        /// <summary>
        /// Rebuilds the building list and re-initialises every slot, then disables them all if the
        /// point is mid-upgrade.
        /// </summary>
        public void UpdateItems(HUDScreen screen, PointInfo selectedPoint, List<BuildingInfo> buildings) {

            this.allBuildings.Clear();
            this.giftBuildings.Clear();
            for (int i = 0; i < buildings.Count; ++i) {

                var building = buildings[i];
                this.allBuildings.Add(new OwnerBuildingInfo(this.owner, building));

            }

            for (int i = 0; i < this.items.Length; ++i) {

                var item = this.items[i];
                item.Init(selectedPoint, this.allBuildings, this.giftBuildings, this.owner, (element) => {

                    if (selectedPoint != null) {

                        var info = element.GetInfo();
                        var type = info.parameters.type;
                        // Types are tested as bit flags; a click with no bit in common with the
                        // awaited type is dropped and the wait stays set.
                        if ((byte)this.awaitUpgradeType != 0 &&
                            ((byte)type & (byte)this.awaitUpgradeType) == 0) return;

                        // Cleared before the upgrade attempt, so even a failed upgrade ends the
                        // wait.
                        this.awaitUpgradeType = PointInfo.Type.None;
                        
                        var owner = element.GetOwner();

                        var result = selectedPoint.baseModule.UpgradeTo(info, owner, true);
                        if (result == true) {

                            screen.OnResetPoint(this.owner, null);
                            screen.TryToHideBuildingMenu(this.owner);

                        }

                    }

                });

            }

            if (this.back4icons != null) this.back4icons.SetActive(this.giftBuildings.Count == 0);
            if (this.back5icons != null) this.back5icons.SetActive(this.giftBuildings.Count > 0);

            // Runs after every slot's Init has set its state, so it overrides any enabled slot
            // while an upgrade is in progress.
            if (selectedPoint.baseModule.IsUpgrading() == true) {

                for (int i = 0; i < this.items.Length; ++i) {

                    var item = this.items[i];
                    item.SetDisabled();

                }

            }

        }

        public void SetAwaitUpgradeType(PointInfo.Type upgradeType) {

            this.awaitUpgradeType = upgradeType;

        }

    }

}
