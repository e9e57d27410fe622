/*
 * A menu button that represents one building. It keeps the building and its receiving player for
 * the click handler, binds its hotkey to an action and player, and shows a cost or a no-cost
 * marker plus upgrade progress. OnInit must run before Init, because Init writes to the hotkey
 * resolved by the linker.
 */
namespace MW2.UI.Gameplay.HUD {

    using System;
    using MW2.Database;
    using MW2.Database.Input;
    using MW2.Gameplay;
    using MW2.UI.Input;
    using UI = UnityEngine.UI.Windows;
    using UIC = UnityEngine.UI.Windows.Components;

    [Serializable]
    public class BuildingMenuItemComponent : UIC.ButtonComponent {
        [UnityEngine.HeaderAttribute("Building Menu Item")]
        public UIC.ProgressComponent upgradingProgress;
        public UnityEngine.GameObject noCost;
        public UIC.LinkerComponent hotKeyLinker;
        private InputHotKeyComponent hotKey;

        private BuildingInfo info;
        private Player newOwner;

        public override void OnInit() {
            
            base.OnInit();

            this.hotKeyLinker.Get(ref this.hotKey);
            
        }

        /// <summary>
        /// Resets progress to zero immediately, so a reused slot does not keep the previous
        /// building's bar; newOwner must not be null, because its localIndex is read.
        /// </summary>
        public void Init(BuildingInfo info, Player newOwner, MW2.Database.Input.Action action) {

            this.info = info;
            this.newOwner = newOwner;
            this.hotKey.action = action;
            this.hotKey.localPlayerIndex = newOwner.localIndex;
            this.hotKey.UpdateIcon();
            this.hotKey.UpdateMode(Mode.UpgradeMenu);
            
            this.SetProgress(0f, true);

        }

        /// <summary>
        /// Zero clears the text and shows the noCost marker; any other value is displayed as a
        /// number.
        /// </summary>
        public void SetCost(int value) {

            if (value == 0) this.SetText(string.Empty); else this.SetValue(value);
            this.noCost.SetActive(value == 0);

        }

        public Player GetOwner() {
            
            return this.newOwner;

        }

        public BuildingInfo GetInfo() {
            
            return this.info;

        }

        /// <summary>
        /// Does nothing when no progress component is assigned.
        /// </summary>
        public void SetProgress(float value, bool immediately = false) {

            if (this.upgradingProgress != null) {

                this.upgradingProgress.SetValue(value, immediately);

            }

        }

    }

}
