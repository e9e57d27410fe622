/*
 * Completes the step when two or more points are selected in one action. It listens to the input
 * selection event between show begin and hide end.
 */
using System.Collections.Generic;
using MW2.Gameplay;
using MW2.Gameplay.Scene;
using UnityEngine;

namespace MW2.UI.GameplayTutorial.MultiSelection
{
    public class MultiSelectionScreen : TutorialScreenBase
    {
        public MultiSelectionScreen()
        {
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();

            Battle.current.input.onPointsSelected.AddListener(OnSelection);
        }

        public override void OnHideEnd()
        {
            base.OnHideEnd();

            if (Battle.current != null)
            {
                Battle.current.input.onPointsSelected.RemoveListener(OnSelection);
            }
        }

        private void OnSelection(Player actor, List<Point> points)
        {
            // A null list or a single point is ignored. The acting player is not checked.
            if (points != null && points.Count >= 2)
            {
                this.Complete();
            }
        }
    }
}
