/*
 * Drives a row of morale star items from a player's morale level and progress. SetMorale only
 * caches the values and marks the row dirty. The next LateUpdate during a battle pushes them to
 * each item, sets animator bools for gained or lost stars, plays the race's star sounds and fires
 * the trigger when any star changed.
 */
using UnityEngine;
using UnityEngine.UI.Windows;
using MW2.Gameplay;
using UnityEngine.UI.Windows.Plugins.Flow;
using MW2.UI.Components;
using MW2.UI.Character.Chooser;

namespace MW2.UI.Gameplay.HUD {

    public class PlayerMoraleComponent : WindowComponent, IPlayerMorale {

        public string triggerName = "Fire";
        /// <summary>
        /// Indexed in parallel with items, so both name arrays need at least as many entries as
        /// items.
        /// </summary>
        public string[] starNames = new string[] { "Star1", "Star2", "Star3", "Star4", "Star5" };
        public string[] starHideNames = new string[] { "Star1Hide", "Star2Hide", "Star3Hide", "Star4Hide", "Star5Hide" };

        public PlayerMoraleItemComponent[] items;

        public Animator animator;

        private int level;
        private float progress;
        private bool isDirty;
        private MW2.Gameplay.Player player;
        private MW2.Gameplay.Player.MoraleStatus moraleStatus;

        /// <summary>
        /// A null player is ignored and the previous values are kept.
        /// </summary>
        public void SetMorale(MW2.Gameplay.Player player) {

            if (player == null) return;

            this.player = player;
            player.GetMoraleProgress(out this.level, out this.progress);
            this.moraleStatus = player.moraleStatus;
            this.isDirty = true;

        }

        /// <summary>
        /// Maps Frozen to Ice and Full to Gold; None and any other status fall back to Normal.
        /// </summary>
        private PlayerMoraleItemComponent.Mode GetMode() {

            switch (this.moraleStatus) {

                case MW2.Gameplay.Player.MoraleStatus.None:
                    return PlayerMoraleItemComponent.Mode.Normal;
                case MW2.Gameplay.Player.MoraleStatus.Frozen:
                    return PlayerMoraleItemComponent.Mode.Ice;
                case MW2.Gameplay.Player.MoraleStatus.Full:
                    return PlayerMoraleItemComponent.Mode.Gold;

            }

            return PlayerMoraleItemComponent.Mode.Normal;

        }

        public void LateUpdate() {

            if (Battle.current == null) return;
            if (this.isDirty == false) return;

            this.isDirty = false;
            var changed = false;
            // Items below the level are full, the item at the level gets the partial progress, and
            // later items are empty. For example, level 2 with progress 0.4 over five items gives
            // 1, 1, 0.4, 0, 0.
            for (int i = 0; i < this.items.Length; ++i) {

                var item = this.items[i];
                item.mode = this.GetMode();

                float progress = 0f;
                if (i < this.level) {

                    progress = 1f;

                } else if (i == this.level) {

                    progress = this.progress;

                } else {

                    progress = 0f;

                }

                bool onStage = false;
                bool node = items[i].SetValue(progress, out onStage);
                // True only when this item has just become full. The gain sound plays only for a
                // local non-bot player, while the last-star sound plays for any player when the
                // final item fills.
                if (node == true) {

                    animator.SetBool(this.starHideNames[i], false);
                    animator.SetBool(this.starNames[i], true);
                    changed = true;

                    if (this.player.isLocalNotBot == true) {
                        Managers.AudioManager.Play(this.player.race.audioAddMoraleStar);
                    }

                    if (i == this.items.Length - 1) {

                        Managers.AudioManager.Play(this.player.race.audioAddMoraleStarLast);

                    }

                } else {

                    // onStage is set when a full item dropped below full, meaning a star was lost;
                    // only then is the hide bool raised.
                    if (onStage == true) {
                        animator.SetBool(this.starHideNames[i], true);
                        changed = true;

                        if (this.player.isLocalNotBot == true) {
                            Managers.AudioManager.Play(this.player.race.audioLostMoraleStar);
                        }
                    } else {
                        animator.SetBool(this.starHideNames[i], false);
                    }

                    animator.SetBool(this.starNames[i], false);

                }

            }

            if (changed == true) this.animator.SetTrigger(this.triggerName);

        }

    }

}
