/*
 * When the window starts showing, resolves each index in fromPoints through the battle's gameplay
 * module and calls Go toward the point at toPoint with count.
 */
using UnityEngine;
using UnityEngine.UI.Windows;
using MW2.UI.Gameplay.HUD;
using MW2.Gameplay;
using MW2.Gameplay.Scene;
using MW2.Gameplay.Modules.Gameplay;

namespace MW2.GameplayTutorial.Modules
{
    public class MoveUnits : WindowModule
    {
        public int[] fromPoints;
        public int toPoint;
        public int count;

        public MoveUnits()
        {
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();

            var gameplay = Battle.current.gameplay;
            var toInfo = gameplay.GetPointInfo(toPoint);

            // Every source uses the same target and the same count. An empty array sends nothing.
            for (int i = 0; i < this.fromPoints.Length; i++)
            {
                var fromInfo = gameplay.GetPointInfo(this.fromPoints[i]);
                fromInfo.Go(toInfo, this.count);
            }
        }
    }
}
