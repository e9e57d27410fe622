/*
 * Freezes the morale of targeted players while the modifier is active: activation sets
 * isMoraleFrozen on each player the base class collected, and deactivation clears it before the
 * base removes the modifier from them.
 */
using System.Collections.Generic;
using MW2.Database.Skills;

namespace MW2.Database.EnergySkills.Modificators {
    public class PlayersFreezeMorale : SkillPlayersModificatorInfoBase {
        public override ModificatorBase Create() {
            return new Modificator(this);
        }

        public class Modificator : PlayersModificatorBase {
            public Modificator(SkillModificatorInfoBase infoBase) : base(infoBase) { }

            public override bool OnActivate(IEnumerable<IModifiable> modifiable) {
                // The flags are set only after the base activation succeeds and has filled
                // players.
                if (base.OnActivate(modifiable) == false) return false;

                for (var i = 0; i < this.players.Count; i++) {
                    var player = this.players[i];
                    player.isMoraleFrozen = true;
                }
                return true;
            }

            public override bool OnDeactivate() {
                for (var i = 0; i < this.players.Count; i++) {
                    var player = this.players[i];
                    player.isMoraleFrozen = false;
                }
                return base.OnDeactivate();
            }
        }
    }
}
