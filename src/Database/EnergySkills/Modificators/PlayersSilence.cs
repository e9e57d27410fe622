/*
 * Extends the skill cooldowns of targeted players by the length of the modifier's timeout
 * deactivation condition. It then refreshes their skill panel icons on use and again after
 * deactivation.
 */
using System;
using System.Linq;
using MW2.Database.EnergySkills.Conditions;
using MW2.Gameplay;
using MW2.Gameplay.Modules;
using ME;

namespace MW2.Database.EnergySkills.Modificators {
    public class PlayersSilence : SkillUnitsModificatorInfoBase {

        public override ModificatorBase Create() {
            return new Modificator(this);
        }

        public class Modificator : PlayersModificatorBase {
            
            public Modificator(SkillModificatorInfoBase info) : base(info) {}
            
            public override bool OnDeactivate() {
                // Icons are refreshed only when the base deactivation succeeded.
                if (base.OnDeactivate() == false) return false;
                this.UpdateIcons();
                return true;
            }

            private void UpdateIcons() {
                for (var i = 0; i < this.players.Count; i++) {
                    var player = this.players[i];
                    player.UpdateSkillPanelIcons();
                }
            }

            protected override bool Use() {
                // Without a timeout condition the use fails before base.Use is called, because
                // there is no length to add.
                var deactivationCondition = this.element.deactivateConditionsInfo.OfType<SkillModificatorConditionTimeout>()
                                                .FirstOrDefault();
                if (deactivationCondition == null) return false;
                if (base.Use() == false) return false;
                var skillsModule = Battle.current.skills;

                // Adds the timeout to each cooldown handed in: a cooldown of 5 with a timeout of 3
                // becomes 8.
                Func<float, float> time = cooldown => cooldown + deactivationCondition.time;

                for (var i = 0; i < this.players.Count; i++) {
                    var player = this.players[i];
                    skillsModule.ModifyCooldown(player, time);
                }

                this.UpdateIcons();
                return true;
            }

        }

    }
}
