/*
 * Raises the morale of targeted players once per use and shortens their morale timer by
 * moraleCooldown; all three effect-duration properties read and write that same cooldown field.
 */
using MW2.Database.Skills;
using MW2.Gameplay;
using UnityEngine.UI.Windows.Plugins.GameData;

namespace MW2.Database.EnergySkills.Modificators {
    public class PlayersIncreaseMorale : SkillUnitsModificatorInfoBase, IModifiableEffectDuration {
        public GDInt increaseLevel;
        public float moraleCooldown;

        public override ModificatorBase Create() {
            return new Modificator(this);
        }

        public class Modificator : PlayersModificatorBase {
            public Modificator(PlayersIncreaseMorale infoBase) : base(infoBase) {
                this.info = infoBase;
            }

            public PlayersIncreaseMorale info { get; private set; }

            protected override bool Use() {
                if (base.Use() == false) return false;

                for (var i = 0; i < this.players.Count; i++) {
                    var player =  this.players[i];
                    // Players whose morale status has the Full bit set are skipped.
                    if ((player.moraleStatus & Player.MoraleStatus.Full) != 0) continue;
                    // The freeze flag is saved, cleared for the two changes and then put back, so
                    // the calls run on unfrozen morale and the player's freeze state ends as it
                    // was.
                    var isMoraleFrozen = player.isMoraleFrozen;
                    player.isMoraleFrozen = false;
                    player.AddMoraleLevel(this.info.increaseLevel.Get());
                    // Subtracts the cooldown from the timer: a timer of 10 with a cooldown of 4
                    // becomes 6.
                    player.moraleTimer -= this.info.moraleCooldown;
                    player.isMoraleFrozen = isMoraleFrozen;
                }
                return true;
            }

            public override ModificatorBase Clone() {
                var item = base.Clone() as Modificator;
                if (item == null) return null;
                // info has a private setter, so the clone is given the same info object
                // explicitly.
                item.info = this.info;
                return item;
            }

        }

        public float effectDuration {
            get { return this.moraleCooldown; }
            set { this.moraleCooldown = value; }
        }

        public float effectDurationFromValue {
            get { return this.moraleCooldown; }
            set { this.moraleCooldown = value; }
        }

        public float effectDurationToValue {
            get { return this.moraleCooldown; }
            set { this.moraleCooldown = value; }
        }

    }
}
