/*
 * Completes the step when a point is caught and its base module type matches, optionally only for
 * one point. OnParametersPass stores the house index and type. OnInit resolves the index to a
 * Point and sets type to Smithy. The catch listener is attached from show begin to hide end.
 */
using System;
using UnityEngine;
using MW2.Gameplay.Scene;
using MW2.Gameplay;
using MW2.Gameplay.Modules.Gameplay;

namespace MW2.UI.GameplayTutorial.Smithy
{
    public class SmithyScreen : TutorialScreenBase
    {
        int houseIndex = -1;
        Point point = null;
        /// <summary>
        /// None makes any base module type match in OnCatched.
        /// </summary>
        public PointInfo.Type type = PointInfo.Type.None;

        public SmithyScreen()
        {
        }

        public void OnParametersPass(int houseIndex, PointInfo.Type type = PointInfo.Type.None)
        {
            this.houseIndex = houseIndex;
            this.type = type;
        }

        public override void OnInit()
        {
            base.OnInit();

            this.point = Battle.current.gameplay.GetPoint(this.houseIndex);
            this.type = PointInfo.Type.Smithy;
        }

        public override void OnDeinit(System.Action callback)
        {
            base.OnDeinit(callback);

            this.point = null;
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
            if (this.point == null || this.point == point)
            {
                // point.info is cast to PointInfo to read the base module type. The previous owner
                // is not checked.
                if (this.type == PointInfo.Type.None || this.type == (point.info as PointInfo).baseModule.type)
                {
                    this.Complete();
                }
            }
        }
    }
}
