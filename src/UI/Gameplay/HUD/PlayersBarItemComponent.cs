/*
 * Shows one player's segment in the players bar: a colored count label, a dead icon, an ally
 * marker and a linked morale row. SetPlayer binds the player and subscribes to morale and death
 * events. The parent list then drives the width through the float SetValue and the label through
 * the int one. A cached death state stops show and hide calls from repeating when nothing changed,
 * and the back rect's size and position are mirrored onto the bar rect.
 */
using UnityEngine;
using UnityEngine.UI.Windows;
using MW2.Gameplay;
using UnityEngine.UI.Windows.Plugins.Flow;
using UnityEngine.UI;

namespace MW2.UI.Gameplay.HUD {

    /// <summary>
    /// ExecuteInEditMode makes LateUpdate run in the editor too, so the bar rect follows the back
    /// rect while the layout is being edited.
    /// </summary>
    [ExecuteInEditMode]
    public class PlayersBarItemComponent : WindowComponent, IPlayerMorale {

        [Header("Players Bar Item")]
        public RectTransform backRect;
        public RectTransform barRect;
        public UnityEngine.UI.Windows.Components.TextComponent label;
        public UnityEngine.UI.Windows.Components.ImageComponent dead;
        public UnityEngine.UI.Windows.Components.ImageComponent allyWithPrevious;
        public UnityEngine.UI.Windows.Components.LinkerComponent moraleLinker;

        private PlayerMoraleComponent morale;

        public LayoutElement layout;

        public float animationDuration = 1f;
        private MW2.Gameplay.Player player;
        private bool allyWithPreviousFlag;
        private bool lastDeadState;

        public override void OnInit() {

            base.OnInit();
            this.moraleLinker.Get<PlayerMoraleComponent>(out this.morale);

        }

        /// <summary>
        /// Removes both handlers added in SetPlayer; nothing is removed if no player was bound.
        /// </summary>
        public override void OnDeinit(System.Action callback) {

            if (this.player != null) this.player.onMoraleChanged.RemoveListener(this.OnMoraleChanged);
            if (this.player != null) this.player.onDeadChanged.RemoveListener(this.UpdateDeath);

            base.OnDeinit(callback);

        }

        public void ApplyBattleFlags(BattleFlags prefs) {

            this.morale.ShowHide(!prefs.ContainsMask(BattleFlags.NoMorale));

        }

        /// <summary>
        /// The morale handler is removed before it is added, so rebinding the same player doesn't
        /// attach it twice. Morale is pushed at once, and the forced death update sets the visible
        /// parts even when the cached state already matches.
        /// </summary>
        public void SetPlayer(MW2.Gameplay.Player player, bool allyWithPrevious) {

            this.player = player;
            this.allyWithPreviousFlag = allyWithPrevious;

            this.label.SetColor(this.player.GetBackgroundColor());
            this.label.SetTextColor(this.player.GetTextColor());
            this.dead.SetColor(this.player.GetTextColor());
            this.player.onMoraleChanged.RemoveListener(this.OnMoraleChanged);
            this.player.onMoraleChanged.AddListener(this.OnMoraleChanged);
            this.player.onDeadChanged.AddListener(this.UpdateDeath);
            this.OnMoraleChanged(player);
            this.SetMorale(this.player);

            if (this.allyWithPreviousFlag == true) {

                this.allyWithPrevious.Show();

            } else {

                this.allyWithPrevious.Hide();

            }

            this.UpdateRect();

            this.UpdateDeath(true);

        }

        private void OnMoraleChanged(MW2.Gameplay.Player player) {

            this.SetMorale(player);
            this.UpdateDeath();

        }

        public void UpdateMorale() {

            this.SetMorale(this.player);

        }

        public void SetMorale(MW2.Gameplay.Player player) {

            this.morale.SetMorale(player);

        }

        public MW2.Gameplay.Player GetPlayer() {

            return this.player;

        }

        public void SetValue(int value) {

            this.label.SetValue(value, UnityEngine.UI.Windows.Components.TextValueFormat.Int);
            this.UpdateDeath();

        }

        /// <summary>
        /// Cancels any running width tween tagged with this item, then animates flexibleWidth from
        /// its current value to the target over animationDuration, updating the rect on each step.
        /// The callback returns early once the item or its layout has been destroyed.
        /// </summary>
        public void SetValue(float value) {

            global::TweenerGlobal.instance.removeTweens(this);
            global::TweenerGlobal.instance.addTween<LayoutElement>(this.layout, this.animationDuration, this.layout.flexibleWidth, value).tag(this, null).onUpdate((obj, val) => {
                if (this == null || this.layout == null) return;
                this.layout.flexibleWidth = val;
                this.UpdateRect();
            });

        }

        public void UpdateDeath() {

            this.UpdateDeath(false);

        }

        /// <summary>
        /// Without forcing, returns when the dead state equals the last one shown. Dead shows the
        /// icon and hides the label and morale; alive does the opposite.
        /// </summary>
        public void UpdateDeath(bool forced) {

            if (forced == false && this.lastDeadState == this.player.dead) return;

            this.lastDeadState = this.player.dead;
            if (this.player.dead == true) {

                this.dead.Show();
                this.label.Hide();
                this.morale.Hide();

            } else {

                this.label.Show();
                this.dead.Hide();
                this.morale.Show();

            }

        }

        public void LateUpdate() {
            if (this.backRect.hasChanged == true) this.UpdateRect();
        }

        /// <summary>
        /// Copies the back rect's size and world position onto the bar rect, and does nothing if
        /// either rect is unassigned.
        /// </summary>
        public void UpdateRect() {

            if (this.barRect == null || this.backRect == null) return;

            this.barRect.sizeDelta = this.backRect.rect.size;
            this.barRect.position = this.backRect.position;

        }

    }

}
