/*
 * A map point in the battle scene, tying its data (`this.info` as `PointInfo`) to a visual
 * component, a HUD component and particle effects. `Init` places the point, attaches and fills the
 * HUD and plays the "my" particle for a local start owner. Once the battle status is Started,
 * `LateUpdate` stops the start-up particles once, then each frame runs the delayed value display,
 * the SOS flag and the multi-select particle. Change notifications for type, level, owner and
 * upgrades refresh the visual, the HUD upgrade flag and the HUD offset. Pointer handlers select
 * and deselect the visual, and a double click asks the building to upgrade.
 */
namespace MW2.Gameplay.Scene {
    using MW2.Database;
    using MW2.Database.EnergySkills.Modificators;
    using MW2.Database.Map;
    using MW2.Gameplay.HUD;
    using MW2.Gameplay.Modules;
    using MW2.Gameplay.Modules.Gameplay;
    using MW2.Gameplay.Scene.Components;
    using System.Text;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI.Windows;

    [System.Serializable]
    public class Point : SceneObject {
        /// <summary>
        /// `Unknown` is the auto-property's default until `ShowValue` or `HideValue` first runs.
        /// </summary>
        public enum ValueShownState {
            Unknown = 0,
            Shown = 1,
            Hidden = 2
        }

        [Header("Visual")]
        public PointVisualComponent visual;
        public GameplayHUDComponent hud;
        /// <summary>
        /// `new` hides inherited members of the same name. `coop` is played by `ShowCoopSign`, and
        /// both `coop` and `my` are stopped once when the battle starts.
        /// </summary>
        public new ParticleSystem coop;
        public new ParticleSystem my;
        public ME.ParticleSystemCached multiSelect;

        [System.NonSerialized]
        private Transform hudRoot;
        private bool started;
        /// <summary>
        /// Set from outside. `CheckMultiselect` compares it with `lastMultiSelectValue`, so the
        /// particle is only played or stopped when the value changes.
        /// </summary>
        public bool multiSelectValue;
        private bool lastMultiSelectValue;
        public float showValueDelay = 0.5f;
        /// <summary>
        /// A negative value means idle. Any non-negative value counts down in `LateUpdate`, and the
        /// HUD is shown once when it drops below zero. The starting 0.1 gives one show shortly
        /// after the battle starts.
        /// </summary>
        private float showValueTimer = 0.1f;

        public bool instantDespawnOnChangeView {
            get { return this.visual != null ? this.visual.instantDespawnOnChangeView : false; }
            set { if (this.visual != null) this.visual.instantDespawnOnChangeView = value; }
        }

        /// <summary>
        /// Relies on `this.info` already holding a `PointInfo`, which is cast and dereferenced
        /// here. The `info` parameter only supplies the position, the start owner and the editor
        /// values.
        /// </summary>
        public void Init(MapPointsModule.PointInfo info, Transform hudRoot, Battle battle) {
            ME.WeakReferenceInfo.Register(this);
            this.hudRoot = hudRoot;

            this.SetPosition(info.position);

            var rect = this.hud.transform as RectTransform;
            rect.anchoredPosition = Vector2.zero;
            this.hud.SetRoot(this.visual.hudPoint, this.hudRoot, battle, (this.info as PointInfo).baseModule.buildingInfo.parameters.viewHudOffset);
            this.visual.Init(this.info as PointInfo);
            this.UpdateValue();

            var players = battle.players;
            if (battle.HasMode(Battle.Mode.Spectator) == false) {
                // Only a local player matching the start owner sees the "my" effect, and no one
                // does in spectator mode.
                if (players.LocalPlayersAny((x) => x.info == info.startOwner)) {
                    this.my.Play();
                }
            }
            // Stopping here matches `lastMultiSelectValue`, which starts false, so
            // `CheckMultiselect` plays the effect once the flag becomes true.
            this.multiSelect.Stop();

            this.InitEditorLog(info);

            // The next `LateUpdate` during a started battle stops `my` and `coop` again.
            this.started = false;
        }

        public void ShowCoopSign() {
            this.coop.Play();
        }

        /// <summary>
        /// Runs only in editor mode. It writes one line per point kind; for example, a domination
        /// point with start 10 and max 50 gives "Dmn: 10/50". With neither kind it passes null.
        /// </summary>
        private void InitEditorLog(MapPointsModule.PointInfo info) {
            if (Battle.current.HasMode(Battle.Mode.Editor) == false) return;

            var values = info.GetCurrentValues();
            var text = default(System.Text.StringBuilder);
            if (info.isDominationPoint == true) {
                if (text == null) text = new StringBuilder();
                text.AppendLine(string.Format("Dmn: {0}/{1}", values.startDominationValue, values.maxDominationValue));
            }
            if (info.isKingOfTheHillPoint == true) {
                if (text == null) text = new StringBuilder();
                text.AppendLine(string.Format("KOH: {0}/{1}", values.startKingOfTheHillValue, values.maxKingOfTheHillValue));
            }
            if (text != null) {
                this.hud.SetEditorLog(text.ToString());
            } else {
                this.hud.SetEditorLog(null);
            }
        }

        public void RefreshPositions() {
            var info = this.info as PointInfo;
            // Exits when there is no `PointInfo` or no building info, leaving the previous HUD
            // offset.
            if (info == null || info.baseModule.buildingInfo == null) return;
            var parameters = info.baseModule.buildingInfo.parameters;
            this.hud.hudItem.offset = parameters.viewHudOffset;
            this.hud.hudItem.Reposition();
        }

        public void LateInit(ShadowsModule shadowsModule) {
            
        }

        public void LateUpdate() {

            if (Battle.current == null) return;
            // Nothing below runs until the battle has started, including the first timer
            // countdown.
            if (Battle.current.status == Battle.Status.Started) {

                if (this.started == false) {
                    this.my.Stop();
                    this.coop.Stop();
                    this.started = true;
                }
                
                this.UpdateShowValueTimer();
                this.UpdateSosState();
                this.CheckMultiselect();

            }

        }

        private void CheckMultiselect() {
            if (this.multiSelectValue == this.lastMultiSelectValue) return;

            if (this.multiSelectValue == true) this.multiSelect.Play(); else this.multiSelect.Stop();
            
            this.lastMultiSelectValue = this.multiSelectValue;
        }

        /// <summary>
        /// With `ShowValue`'s default delay of 0.5, frames are subtracted until the timer falls
        /// below zero. `Show` is then called once, and later frames return early because the timer
        /// stays negative.
        /// </summary>
        private void UpdateShowValueTimer() {
            if (this.showValueTimer < 0f) return;
            this.showValueTimer -= Time.deltaTime;
            if (this.showValueTimer >= 0f) return;
            this.hud.Show(false);
        }
        public ValueShownState valueShownState { get; private set; }

        /// <summary>
        /// The state becomes Shown at once even on the delayed path, where the HUD appears only
        /// after `showValueDelay` of started-battle frames.
        /// </summary>
        public void ShowValue(bool immediately = false) {
            this.valueShownState = ValueShownState.Shown;
            if (immediately == false) {
                this.showValueTimer = this.showValueDelay;
            } else {
                AppearanceParameters p = AppearanceParameters.Default();
                p = p.ReplaceResetAnimation(true).ReplaceImmediately(true);
                this.hud.Show(p);
            }
        }

        public void HideValue(bool immediately = false) {
            this.valueShownState = ValueShownState.Hidden;
            this.hud.Hide(immediately);
            // A value of -1 cancels any pending delayed show from `ShowValue`.
            this.showValueTimer = -1f;
        }

        public override void OnPointerReset(Player actor) {
            this.visual.OnDeselect();
        }

        public override void OnPointerUp(Player actor, PointerEventData.InputButton button) {
        }

        public override void OnPointerClick(Player actor) {
            this.visual.OnSelect(actor);
        }

        /// <summary>
        /// The base handler goes first. Otherwise the point claims the press when it carries a
        /// `PointsHypnosis` modificator owned by a local non-bot player, and returns true to mark
        /// it handled.
        /// </summary>
        public override bool DoPointerDown(Player actor, PointerEventData.InputButton button) {
            if (base.DoPointerDown(actor, button) == true) return true;

            {
                var info = this.info as PointInfo;
                if (info != null) {
                    var hypnosis = info.HasAnyModificator<MW2.Database.EnergySkills.Modificators.PointsHypnosis.Modificator>((x) => x.owner.isLocalNotBot == true);
                    if (hypnosis == true) {
                        this.OnPointerDown(actor, button);
                        return true; 
                    }
                }
            }
            
            return false;
        }

        /// <summary>
        /// Same rule as `DoPointerDown`, but it forwards to `OnPointerUp`, which is empty in this
        /// class.
        /// </summary>
        public override bool DoPointerUp(Player actor, PointerEventData.InputButton button) {
            if (base.DoPointerUp(actor, button) == true) return true;

            {
                var info = this.info as PointInfo;
                if (info != null) {
                    var hypnosis = info.HasAnyModificator<MW2.Database.EnergySkills.Modificators.PointsHypnosis.Modificator>((x) => x.owner.isLocalNotBot == true);
                    if (hypnosis == true) {
                        this.OnPointerUp(actor, button);
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The upgrade needs a `PointInfo`, an owner with hero info and the Upgrade allow flag. The
        /// target comes from the current building's upgrade for that hero, resolved through the
        /// owner's building info.
        /// </summary>
        public override void OnPointerDoubleClick(Player actor) {
            var info = this.info as PointInfo;
            if (info == null) return;

            var owner = info.GetOwner();
            if (owner == null) return;

            var heroInfo = owner.heroInfo;
            if (heroInfo == null) return;
            if (info.HasAllowFlag(PointInfo.AllowType.Upgrade) == false) return;

            info.baseModule.UpgradeTo(owner.GetBuildingInfo(info.baseModule.buildingInfo.parameters.GetUpgrade(heroInfo)), actor, true);
            
        }

        /// <summary>
        /// `OnLevelChanged` receives the same level as from and to, so its `to &gt; from` check
        /// fails and no stat deltas are shown. The owner is applied immediately.
        /// </summary>
        public void UpdateAll(Player owner) {
            this.UpdateValue();
            this.UpdateUpgradeState();
            this.UpdateSosState();
            this.OnTypeChanged();
            {
                var info = this.info as PointInfo;
                if (info != null) {
                    this.OnLevelChanged(info.baseModule.buildingInfo.parameters.level, info.baseModule.buildingInfo.parameters.level);
                }
            }
            this.OnOwnerChanged(owner, true);
        }

        /// <summary>
        /// Shows stat values without deltas for the given unit count.
        /// </summary>
        public void OnStartUpgrade(int unitsCount) {
            this.visual.StartUpgrade();
            this.UpdateUpgradeState();
            {
                var info = this.info as PointInfo;
                if (info != null) {
                    info.ShowStatValues(showDelta: false, unitsCount: unitsCount);
                }
            }
        }

        public void OnStopUpgrade() {
            this.OnStopUpgradeEffect(false);
            this.UpdateUpgradeState();
        }

        public void OnStopUpgradeEffect(bool immediatly = false) {
            this.visual.StopUpgrade(immediatly);
        }
        
        public void OnTypeChanged() {
            var info = this.info as PointInfo;
            if (info != null) {
                this.visual.SetType(info.baseModule.type, false);
                info.towerModule.OnTypeChanged();
                this.UpdateUpgradeState();

                info.ShowStatValues(false, 0);
            }

            this.RefreshPositions();

        }

        /// <summary>
        /// Stat deltas appear only when the level rises. For example, 1 to 2 shows them, while 2 to
        /// 2 or 2 to 1 does not.
        /// </summary>
        public void OnLevelChanged(int from, int to) {
            var info = this.info as PointInfo;
            if (info != null) {
                this.visual.SetLevel(info.baseModule.level, false);
                info.towerModule.OnLevelChanged();
                this.UpdateUpgradeState();

                if (to > from) {
                    info.ShowStatValues(true, 0);
                }
            }

            this.RefreshPositions();

        }

        public void UpdateValue() {
            var info = this.info as PointInfo;
            // The value is floored, so 12.7 displays as 12. The code assumes `info` is a
            // `PointInfo`.
            this.hud.SetValue(Mathf.FloorToInt(info.GetValue()), info.GetMaxValue(), immediatly: false);
            this.UpdateUpgradeState();
        }

        public void UpdateUpgradeState() {
            var info = this.info as PointInfo;
            // The upgrade marker appears only for a local non-bot owner whose building can reach
            // the next level.
            this.hud.SetUpgradeState(info.GetOwner().isLocalNotBot == true && info.baseModule.CanUpgradeToNextLevel());
        }

        public void OnOwnerChanged(Player newOwner, bool immediatly = false) {

            // When fog of war exists and reports the point's position as not visible for
            // `newOwner`, the whole update is skipped, so the HUD, the visual and the multi-select
            // color keep the previous owner.
            if (Battle.current.fow != null && Battle.current.fow.IsVisible(newOwner, (Vector2)this.transform.position) == false) {
                return;
            }
            this.hud.SetOwner(newOwner);
            this.visual.SetOwner(newOwner, immediatly);
            this.multiSelect.SetStartColor(newOwner.GetBackgroundColor(), true);
            this.UpdateUpgradeState();
            this.RefreshPositions();

        }

        /// <summary>
        /// Also called every frame from `LateUpdate`.
        /// </summary>
        public void UpdateSosState() {
            
            const bool DESIRED = true;
            if (Battle.current.HasMode(Battle.Mode.Editor) == true) return;
            var info = this.info as PointInfo;
            var owner = info.GetOwner();
            // The first condition needs the `ShowSos` flag, a local non-bot owner and a building
            // targeted for attack. Being targeted by explored enemy units turns SOS on regardless
            // of these.
            var isNeedShowSOS = Battle.current.ContainsFlag(BattleFlags.ShowSos) &&
                                owner.isLocalNotBot && info.baseModule.IsTargetedForAttack() == DESIRED;
            isNeedShowSOS |= info.baseModule.IsTargetedByExploredEnemyUnits();
            
            this.hud.SetSosState(isNeedShowSOS);
            
        }

        public override void Unload() {
            // The HUD is moved back under the point before the base unload.
            if (this.hud != null) this.hud.transform.SetParent(this.transform);
            if (this.visual != null) this.visual.Unload();
            
            base.Unload();
        }

        public void SetGraveProgress(float progress, float readyProgress) {
            if (this.visual == null) return;
            this.visual.SetGraveProgress(progress, readyProgress);
        }

    }
}
