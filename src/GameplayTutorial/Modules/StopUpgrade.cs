/*
 * When the window starts showing, resolves each listed point index and calls StopUpgrade with true
 * on that point's base module.
 */
using UnityEngine;
using UnityEngine.UI.Windows;
using MW2.UI.Gameplay.HUD;
using MW2.Gameplay;
using MW2.Gameplay.Scene;
using MW2.Gameplay.Modules.Gameplay;
using MW2.Gameplay.Modules;

namespace MW2.GameplayTutorial.Modules
{
    public class StopUpgrade : WindowModule
    {
        public int[] points;

        public StopUpgrade()
        {
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();

            var gameplay = Battle.current.gameplay;

            // An empty array makes no calls.
            for (int i = 0; i < this.points.Length; i++)
            {
                var pointInfo = gameplay.GetPointInfo(this.points[i]);
                pointInfo.baseModule.StopUpgrade(true);
            }
        }
    }
}
