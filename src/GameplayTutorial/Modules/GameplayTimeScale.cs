/*
 * Changes the gameplay module group's time scale when the window starts showing. With a positive
 * switchScaleDuration it tweens from the current scale to targetTimeScale over that many seconds
 * and writes each intermediate value back to the battle. Otherwise it sets the target at once.
 */
using System;
using UnityEngine;
using UnityEngine.UI.Windows;
using MW2.UI.Gameplay.HUD;
using MW2.Gameplay.Modules;
using MW2.Gameplay;
using MW2.Gameplay.Scene;
using MW2.Gameplay.Modules.Gameplay;

namespace MW2.GameplayTutorial.Modules
{
    public class GameplayTimeScale : WindowModule
    {
        public float targetTimeScale = 1;
        public float switchScaleDuration = 0.3f;

        static Action<GameplayTimeScale, float> god;
        /// <summary>
        /// A private tag, so removing this module's tweens touches only the scale tween and nothing
        /// tagged with the module itself.
        /// </summary>
        readonly object tweenerTag = new object();

        public GameplayTimeScale()
        {

        }

        public override void OnShowBegin()
        {
            base.OnShowBegin();

            // Cancels a scale change that is still running before starting a new one, so two
            // tweens do not both write the scale.
            TweenerGlobal.instance.removeTweens(this.tweenerTag);

            if(this.switchScaleDuration <= 0f)
            {
                Battle.current.SetTimeScale(ModuleBase.ModuleGroup.Gameplay, this.targetTimeScale);
            }
            else
            {
                var lastScale = Battle.current.GetTimeScale(ModuleBase.ModuleGroup.Gameplay);

                TweenerGlobal.instance.addTween(this, this.switchScaleDuration, lastScale, this.targetTimeScale)
                    .tag(this.tweenerTag).onUpdate((obj, s) =>
                    {
                        Battle.current.SetTimeScale(ModuleBase.ModuleGroup.Gameplay, s);
                    });
            }
        }
    }
}
