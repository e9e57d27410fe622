/*
 * Completes the step when a point is caught, optionally only for one point and only from a
 * particular previous owner. OnParametersPass stores the house index and owner. OnInit resolves
 * the index to a Point and sets the previous owner to the neutral player. The listener is attached
 * from show begin to hide end.
 */
using System;
using UnityEngine;
using MW2.Gameplay.Scene;
using MW2.Gameplay;

namespace MW2.UI.GameplayTutorial.TowerCatch
{
    public class TowerCatchScreen : TutorialScreenBase
    {
        int houseIndex = -1;
        Point point = null;
        /// <summary>
        /// Null means a catch from any previous owner is accepted.
        /// </summary>
        Player oldOwner = null;

        public TowerCatchScreen()
        {
        }

        public void OnParametersPass(int houseIndex, Player oldOwner = null)
        {
            this.houseIndex = houseIndex;
            this.oldOwner = oldOwner;
        }

        public override void OnInit()
        {
            base.OnInit();

            this.point = Battle.current.gameplay.GetPoint(this.houseIndex);
            this.oldOwner = Battle.current.players.neutral;
        }

        public override void OnDeinit(System.Action callback)
        {
            base.OnDeinit(callback);

            this.point = null;
            this.oldOwner = null;
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();

            Battle.current.gameplay.onPointCatched.AddListener(OnCatched);
        }

        public override void OnHideEnd()
        {
            base.OnHideEnd();

            if(Battle.current != null)
            {
                Battle.current.gameplay.onPointCatched.RemoveListener(OnCatched);
            }
        }

        private void OnCatched(Player oldOwner, Point point)
        {
            if(this.point == null || this.point == point)
            {
                // Example: a point taken from the neutral player matches, while one taken from
                // another player does not.
                if (this.oldOwner == null || this.oldOwner == oldOwner)
                {
                    this.Complete();
                }
            }
        }
    }
}
