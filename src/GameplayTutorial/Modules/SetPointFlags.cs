/*
 * When the window starts showing, turns the chosen allow flags on or off for each listed point
 * index. Each index is resolved through the battle's gameplay module.
 */
using UnityEngine;
using UnityEngine.UI.Windows;
using MW2.UI.Gameplay.HUD;
using MW2.Gameplay;
using MW2.Gameplay.Scene;
using MW2.Gameplay.Modules.Gameplay;

namespace MW2.GameplayTutorial.Modules
{
    public class SetPointFlags : WindowModule
    {
        public enum FlagState
        {
            Enabled,
            Disabled
        }

        public int[] points;
        public FlagState flagState = FlagState.Enabled;

        /// <summary>
        /// Edited as a bit mask, so several AllowType values can be combined. The whole mask is
        /// passed to every listed point.
        /// </summary>
        [BitMask(typeof(PointInfo.AllowType))]
        public PointInfo.AllowType allowType;

        public SetPointFlags()
        {
        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();

            var gameplay = Battle.current.gameplay;

            for (int i = 0; i < this.points.Length; i++)
            {
                var pointInfo = gameplay.GetPointInfo(this.points[i]);

                // flagState applies to all points, so one module either enables or disables. Doing
                // both takes two modules.
                switch (this.flagState)
                {
                    case FlagState.Enabled:
                        pointInfo.EnableAllowFlags(this.allowType);
                        break;

                    case FlagState.Disabled:
                        pointInfo.DisableAllowFlags(this.allowType);
                        break;
                }
            }
        }
    }
}
