/*
 * Completes the step when units are moved from a given point to another, or on any move if neither
 * point was resolved. OnParametersPass stores both house indices, OnInit resolves them to Points,
 * and the move listener is attached between show begin and hide end.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using MW2.Gameplay.Scene;
using MW2.Gameplay;
using MW2.Gameplay.Modules.Gameplay;
using System.Linq;

namespace MW2.UI.GameplayTutorial.UnitsGo
{
    public class UnitsGoScreen : TutorialScreenBase
    {
        int fromHouseIndex = -1;
        int toHouseIndex = -1;

        Point fromPoint = null;
        Point toPoint = null;

        public UnitsGoScreen()
        {
        }

        public void OnParametersPass(int fromHouseIndex, int toHouseIndex)
        {
            this.fromHouseIndex = fromHouseIndex;
            this.toHouseIndex = toHouseIndex;

        }

        public override void OnInit()
        {
            base.OnInit();

            this.fromPoint = Battle.current.gameplay.GetPoint(this.fromHouseIndex);
            this.toPoint = Battle.current.gameplay.GetPoint(this.toHouseIndex);
        }

        public override void OnDeinit(System.Action callback)
        {
            base.OnDeinit(callback);

            this.fromPoint = null;
            this.toPoint = null;
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();

            Battle.current.gameplay.onMoveUnits.AddListener(OnMoveUnits);
        }

        public override void OnHideEnd()
        {
            base.OnHideEnd();

            if(Battle.current != null)
            {
                Battle.current.gameplay.onMoveUnits.RemoveListener(OnMoveUnits);
            }
        }

        private void OnMoveUnits(IEnumerable<Point> fromPoints, Point toPoint)
        {
            // && binds tighter than ||. The step matches either when both stored points are null,
            // or when fromPoints contains fromPoint and the target matches. If only one stored
            // point is null, the second test applies.
            if (this.fromPoint == null && this.toPoint == null || fromPoints.Contains(this.fromPoint) && this.toPoint == toPoint)
            {
                // A move whose only source is also its target is ignored. Example: sources {A}
                // with target A return early, while sources {A, B} with target A complete.
                if (fromPoints.Count() == 1 && fromPoints.Contains(toPoint))
                {
                    return;
                }

                this.Complete();
            }
        }
    }
}
