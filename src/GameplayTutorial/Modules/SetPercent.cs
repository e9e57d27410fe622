/*
 * Sets the HUD percentage for the player who owns the mouse when the window starts showing,
 * mapping the inspector choice to a fraction.
 */
using UnityEngine;
using UnityEngine.UI.Windows;
using MW2.UI.Gameplay.HUD;
using MW2.Gameplay;
using MW2.Gameplay.Scene;
using MW2.Gameplay.Modules.Gameplay;

namespace MW2.GameplayTutorial.Modules
{
    public class SetPercent : WindowModule
    {
        /// <summary>
        /// OnShowBegin maps Percent25 to 0.25, Percent50 to 0.5, Percent75 to 0.75 and Percent100
        /// to 1.
        /// </summary>
        public enum PercentType
        {
            Percent25,
            Percent50,
            Percent75,
            Percent100
        }

        public PercentType percent;

        public SetPercent()
        {
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();

            var hudScreen = Battle.current.GetRoot().hudScreen;
            // Uses the mouse owner, not the first local player that several tutorial screens here
            // use.
            var player = Battle.current.players.mouseOwner;

            switch (this.percent)
            {
                case PercentType.Percent25:
                    hudScreen.SetPercent(player, 0.25f);
                    break;

                case PercentType.Percent50:
                    hudScreen.SetPercent(player, 0.5f);
                    break;

                case PercentType.Percent75:
                    hudScreen.SetPercent(player, 0.75f);
                    break;

                case PercentType.Percent100:
                    hudScreen.SetPercent(player, 1f);
                    break;
            }
        }
    }
}
