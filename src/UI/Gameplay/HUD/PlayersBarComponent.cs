/*
 * Shows a list with one bar item per player, each weighted by that player's share of all units.
 * Init builds the items and subscribes to each player's unit events. Those events recompute the
 * total and set a dirty flag, and LateUpdate then refreshes every item at most once per frame.
 * Unit counts are remembered per player index so that the count label changes only when a whole
 * count changes.
 */
using UnityEngine;
using UnityEngine.UI.Windows;
using MW2.Gameplay;
using UnityEngine.UI.Windows.Plugins.Flow;
using UnityEngine.UI.Windows.Components;
using System.Linq;

namespace MW2.UI.Gameplay.HUD {
    public class PlayersBarComponent : ListComponent {

        private float allUnits;
        private MW2.Gameplay.Player[] players;
        private bool isDirty;
        private int[] unitsCount;

        /// <summary>
        /// Each item is told whether its player is allied with the previous one in array order; the
        /// first compares against null. InitPlayer runs before the total is summed, so widths set
        /// there use the earlier total, and the dirty flag set at the end redoes them in
        /// LateUpdate.
        /// </summary>
        public void Init(MW2.Gameplay.Player[] players) {

            this.players = players;

            MW2.Gameplay.Player prevPlayer = null;
            for (int i = 0; i < this.players.Length; ++i) {

                var player = this.players[i];
                var item = this.AddItem<PlayersBarItemComponent>();
                item.SetPlayer(player, Battle.current.players.InAlliance(player, prevPlayer));
                this.InitPlayer(item, player);

                prevPlayer = player;

            }

            this.UpdateMaxValue();
            this.isDirty = true;

        }

        /// <summary>
        /// Both unit events recompute the total and mark the list dirty instead of updating this
        /// bar directly, so several changes in one frame cost only one refresh.
        /// </summary>
        public void InitPlayer(PlayersBarItemComponent bar, MW2.Gameplay.Player player) {

            player.onUnitsChanged.AddListener((p) => {

                this.UpdateMaxValue();
                this.isDirty = true;

            });
            player.onUnitsMaxChanged.AddListener((p) => {

                this.UpdateMaxValue();
                this.isDirty = true;

            });

            this.OnItemUpdate(bar, player);

        }

        public void ApplyBattleFlags(BattleFlags prefs) {

            var items = this.GetItems<PlayersBarItemComponent>();
            foreach (var item in items) {
            
                item.ApplyBattleFlags(prefs);

            }

        }

        public void UpdateMoraleValues() {

            if (Battle.current == null) return;
            var items = this.GetItems<PlayersBarItemComponent>();
            for (int i = 0; i < items.Count; ++i) {

                items[i].UpdateMorale();

            }

        }

        /// <summary>
        /// Sums the unit counts of the players passed to Init, giving the denominator for each
        /// bar's width share.
        /// </summary>
        public void UpdateMaxValue() {

            this.allUnits = 0f;
            for (int i = 0; i < this.players.Length; ++i) {

                var item = this.players[i];
                this.allUnits += item.GetUnitsCount();

            }

        }

        /// <summary>
        /// The dirty flag is cleared every frame, including frames in which nothing was refreshed.
        /// </summary>
        protected void LateUpdate() {

            if (Battle.current == null) return;

            if (this.isDirty == true) {

                for (int i = 0, cnt = this.Count(); i < cnt; ++i) {

                    var item = this.GetItem<PlayersBarItemComponent>(i);
                    this.OnItemUpdate(item, item.GetPlayer());

                }

            }

            this.isDirty = false;

        }

        public void OnItemUpdate(PlayersBarItemComponent bar, MW2.Gameplay.Player player) {

            if (Battle.current == null) return;
            // Created on first use, sized to all battle players and filled with -1, so the first
            // update for any player always writes its count label.
            if (this.unitsCount == null) this.unitsCount = Enumerable.Repeat(-1, Battle.current.players.players.Length).ToArray();

            var count = player.GetUnitsCount();
            int realCount = (int)count;
            // The share is 0 when there are no units at all, to avoid dividing by zero. For
            // example 30 of 120 units gives a width weight of 0.25. It follows the total even
            // when this player's count is unchanged.
            var value = this.allUnits > 0f ? count / this.allUnits : 0f;
            bar.SetValue(value);
            // Skips the count update when the whole unit count is unchanged.
            if (this.unitsCount[player.index] == realCount) return;
            this.unitsCount[player.index] = realCount;

            bar.SetValue(realCount);

        }

    }

}
