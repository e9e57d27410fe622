/*
 * Completes the step when a point's upgrade begins or ends, as onBegin chooses. It can be limited
 * to one point and to a required level. OnParametersPass stores the index and onBegin, and OnInit
 * resolves the point. Between show begin and hide end the listener is attached to only one of the
 * two upgrade events.
 */
using UnityEngine;
using MW2.Gameplay.Scene;
using MW2.Gameplay;
using MW2.Gameplay.Modules.Gameplay;

namespace MW2.UI.GameplayTutorial.UpgradeHouse
{
    public class UpgradeHouseScreen : TutorialScreenBase
    {
        /// <summary>
        /// When true, an upgrade counts only if the event point's base module is exactly at
        /// requiredLevel.
        /// </summary>
        public bool levelIsRequired = false;

        [ReadOnly("levelIsRequired", false)]
        public int requiredLevel = 0;

        int houseIndex = -1;
        Point point = null;
        bool onBegin = true;

        public UpgradeHouseScreen()
        {
        }

        public void OnParametersPass(int houseIndex, bool onBegin = true)
        {
            this.houseIndex = houseIndex;
            this.onBegin = onBegin;
        }

        public override void OnInit()
        {
            base.OnInit();

            this.point = Battle.current.gameplay.GetPoint(this.houseIndex);
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();

            if (this.onBegin)
            {
                Battle.current.gameplay.onPointUpgradeBegin.AddListener(OnUpgrade);
            } else
            {
                Battle.current.gameplay.onPointUpgradeEnd.AddListener(OnUpgrade);
            }
        }

        public override void OnHideEnd()
        {
            base.OnHideEnd();

            if (Battle.current != null)
            {
                // The same onBegin value chooses which event to leave. If it changes between show
                // and hide, the listener is not removed from the event it was added to.
                if (this.onBegin)
                {
                    Battle.current.gameplay.onPointUpgradeBegin.RemoveListener(OnUpgrade);
                } else
                {
                    Battle.current.gameplay.onPointUpgradeEnd.RemoveListener(OnUpgrade);
                }
            }
        }

        private void OnUpgrade(Point point, bool interrupted)
        {
            if (this.levelIsRequired)
            {
                var pointInfo = point.info as PointInfo;

                // Example: with requiredLevel 2, a base module at level 3 returns without
                // completing.
                if (pointInfo.baseModule.level != this.requiredLevel)
                {
                    return;
                }
            }

            if (this.point == null || this.point == point)
            {
                this.Complete();
            }
        }

        void OnUpgrade(Point point)
        {
            this.OnUpgrade(point, false);
        }
    }
}
