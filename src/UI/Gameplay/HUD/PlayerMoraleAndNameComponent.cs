/*
 * Joins a user name view and a morale view into one component, forwarding SetName, GetName and
 * SetMorale to the components resolved from the two linkers.
 */
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using MW2.Gameplay;
using UnityEngine.UI.Windows.Plugins.Flow;
using MW2.UI.Components;
using MW2.UI.Character.Chooser;

namespace MW2.UI.Gameplay.HUD {

    public class PlayerMoraleAndNameComponent : WindowComponent, IUserName, IPlayerMorale {

        public LinkerComponent usernameLink;
        public LinkerComponent moraleLink;

        private UserNameComponent username;
        private PlayerMoraleComponent morale;

        /// <summary>
        /// Resolves both linked views. The forwarding methods use them without null checks, so this
        /// must run before they are called.
        /// </summary>
        public override void OnInit() {

            base.OnInit();

            this.usernameLink.Get<UserNameComponent>(out this.username);
            this.moraleLink.Get<PlayerMoraleComponent>(out this.morale);

        }

        public void SetName(string name) {

            this.username.SetName(name);

        }

        public string GetName() {

            return this.username.GetName();

        }

        public void SetMorale(MW2.Gameplay.Player player) {

            this.morale.SetMorale(player);

        }

    }

}
