/*
 * Completes the step when a particular point is selected, or when any point is selected if none
 * was resolved. OnParametersPass stores the house index, OnInit resolves it to a Point, and the
 * selection listener is attached from show begin to hide end.
 */
using System;
using UnityEngine;
using MW2.Gameplay.Scene;
using MW2.Gameplay;

namespace MW2.UI.GameplayTutorial.SingleSelection
{
    public class SingleSelectionScreen : TutorialScreenBase
    {
        /// <summary>
        /// Stays -1 until passed in, and OnInit hands it to GetPoint unchanged.
        /// </summary>
        int houseIndex = -1;
        Point point = null;

        public SingleSelectionScreen()
        {
        }

        public void OnParametersPass(int houseIndex)
        {
            this.houseIndex = houseIndex;
        }

        public override void OnInit()
        {
            base.OnInit();

            this.point = Battle.current.gameplay.GetPoint(this.houseIndex);
        }

        public override void OnDeinit(System.Action callback)
        {
            base.OnDeinit(callback);

            this.point = null;
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();

            Battle.current.input.onPointSelected.AddListener(OnSelection);
        }

        public override void OnHideEnd()
        {
            base.OnHideEnd();

            if(Battle.current != null)
            {
                Battle.current.input.onPointSelected.RemoveListener(OnSelection);
            }
        }

        private void OnSelection(Player actor, Point point)
        {
            // The acting player is not checked. A null target point means any selection completes.
            if(this.point == null || this.point == point)
            {
                this.Complete();
            }
        }
    }
}
