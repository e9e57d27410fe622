/*
 * Tutorial step that completes when a reported morale value reaches minValue. It listens to the
 * gameplay morale event from show begin to hide end. OnInit binds the first local player, and only
 * changes for the bound player count; when no player is bound, changes for any player count.
 */
using MW2.Gameplay;
using MW2.Gameplay.Scene;
using UnityEngine;

namespace MW2.UI.GameplayTutorial.Morale
{
    public class MoraleScreen : TutorialScreenBase
    {
        Player player = null;
        public float minValue = 1000f;

        public MoraleScreen()
        {
        }

        /// <summary>
        /// With the default threshold of 0, any reported morale of 0 or more passes the value
        /// check.
        /// </summary>
        public void OnParametersPass(Player player = null, float minValue = 0f)
        {
            this.player = player;
            this.minValue = minValue;
        }

        public override void OnInit()
        {
            base.OnInit();

            this.player = Battle.current.players.firstLocalPlayer;
        }

        public override void OnDeinit(System.Action callback)
        {
            base.OnDeinit(callback);

            this.player = null;
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();

            Battle.current.gameplay.onMoraleChanged.AddListener(OnMoraleChanged);
        }

        public override void OnHideEnd()
        {
            base.OnHideEnd();

            // The battle may already be gone when hiding ends. In that case there is no event to
            // unsubscribe from.
            if(Battle.current != null)
            {
                Battle.current.gameplay.onMoraleChanged.RemoveListener(OnMoraleChanged);
            }
        }

        private void OnMoraleChanged(Player player, float value)
        {
            // Example: with minValue 1000, a change to 999 is ignored, while 1000 passes.
            if(value >= minValue)
            {
                if(this.player == null || this.player == player)
                {
                    this.Complete();
                }
            }
        }
    }
}
