/*
 * Base for modifiers that act on players. It keeps the targets as player indices and resolves them
 * to Player objects through the current battle on first access. OnActivate takes the Player
 * entries out of the activation targets and registers this modifier with each of them;
 * OnDeactivate unregisters it from each.
 */
using System.Collections.Generic;
using System.Linq;
using MW2.Database.Skills;
using MW2.Gameplay;
using UnityEngine;

namespace MW2.Database.EnergySkills.Modificators {
    public abstract class PlayersModificatorBase : ModificatorBase {
        private List<int> playerIds = new List<int>();
        private List<Player> _players;
        public PlayersModificatorBase(SkillModificatorInfoBase infoBase) : base(infoBase) { }

        public List<Player> players {
            get {
                // The resolved list is cached; a clone starts without it and rebuilds it from its
                // copied indices.
                if (this._players != null) return this._players;
                this._players = new List<Player>();
                for (var i = 0; i < this.playerIds.Count; i++) {
                    var playerId = this.playerIds[i];
                    var player = Battle.current.players.GetByIndex(playerId);
                    this._players.Add(player);
                }
                return this._players;
            }
            private set {
                // A null list becomes an empty one, and the indices are kept in step with it.
                this._players = value ?? new List<Player>();
                this.playerIds = this._players.Select(x => x.index).ToList();
            }
        }

        public override bool OnActivate(IEnumerable<IModifiable> modifiable) {
            // Players are stored before base.OnActivate runs, so they are set even when the base
            // activation fails.
            this.players = modifiable.OfType<Player>().ToList();
            if (base.OnActivate(modifiable) == false) return false;
            for (var i = 0; i < this.players.Count; i++) {
                var player = this.players[i];
                player.AddModificator(this);
            }
            return true;
        }

        public override bool OnDeactivate() {
            for (var i = 0; i < this.players.Count; i++) {
                var player = this.players[i];
                player.RemoveModificator(this);
            }

            return base.OnDeactivate();
        }

        public override ModificatorBase Clone() {
            var item = base.Clone() as PlayersModificatorBase;
            if (item == null) return null;
            item.playerIds = new List<int>(this.playerIds);
            return item;
        }

    }
}
