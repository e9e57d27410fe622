/*
 * Shows shield, attack and speed as a clickable tip with a full view and a small view. SetInfo
 * with raw global values turns them into values scaled by 100, with deltas against the previous
 * call. It auto-shows only when asked, when the user's setting allows it, and when any delta is
 * nonzero. The full view then opens and a timer tween collapses it after delayToAutoHide seconds.
 * Clicking toggles between the two views and cancels any pending auto hide.
 */
using MW2.Managers;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

namespace MW2.Gameplay.HUD.Components
{
    public class TipStatComponent : ButtonComponent
    {
        /// <summary>
        /// Raw stat values; Parameters multiplies them by 100 and rounds to whole numbers.
        /// </summary>
        public struct GlobalParameters
        {
            public float shield;
            public float attack;
            public float speed;
        }

        public struct Parameters
        {
            public int shield;
            public int attack;
            public int speed;

            public int shieldDelta;
            public int attackDelta;
            public int speedDelta;

            public Parameters(TipStatComponent.GlobalParameters newParameters, TipStatComponent.GlobalParameters oldParameters)
            {
                // Deltas come from the raw values before scaling. New shield 0.304 against old
                // 0.296 gives a delta of 1 (0.8 rounded), although both scaled values round to 30.
                float shieldDelta = newParameters.shield - oldParameters.shield;
                float attackDelta = newParameters.attack - oldParameters.attack;
                float speedDelta = newParameters.speed - oldParameters.speed;

                this.shield = Mathf.RoundToInt(newParameters.shield * 100f);
                this.attack = Mathf.RoundToInt(newParameters.attack * 100f);
                this.speed = Mathf.RoundToInt(newParameters.speed * 100f);

                this.shieldDelta = Mathf.RoundToInt(shieldDelta * 100f);
                this.attackDelta = Mathf.RoundToInt(attackDelta * 100f);
                this.speedDelta = Mathf.RoundToInt(speedDelta * 100f);
            }
        }

        public WindowComponent fullContainer;

        public WindowComponent smallContainer;

        public TextComponent shield;
        public TextComponent attack;
        public TextComponent speed;

        /// <summary>
        /// Values from the previous SetInfo call with raw values. They start zeroed, so the first
        /// call's deltas equal its own scaled values.
        /// </summary>
        private TipStatComponent.GlobalParameters previousParameters;

        /// <summary>
        /// Set true as soon as the full view starts showing, but set false only when the small
        /// view's show callback runs.
        /// </summary>
        private bool isVisible;

        /// <summary>
        /// Stays false until the first SetInfo with Parameters; only that call passes noChanges
        /// false to the stat texts.
        /// </summary>
        private bool firstTime;

        public float delayToAutoHide = 3f;

        public override void OnClick()
        {
            base.OnClick();

            // Removing tweens tagged with this cancels a pending auto hide before the toggle.
            TweenerGlobal.instance.removeTweens(this);

            if (this.isVisible == true)
            {
                this.HideContent();
            }
            else
            {
                this.ShowContent(() => {

                } );
            }
        }

        private void ShowContent(Action callback)
        {
            this.fullContainer.Show(AppearanceParameters.Default().ReplaceCallback(callback));
            this.smallContainer.Hide();

            this.isVisible = true;
        }

        private void HideContent()
        {
            this.fullContainer.Hide();
            this.smallContainer.Show(AppearanceParameters.Default().ReplaceCallback(() => {

                this.isVisible = false;

            }));
        }

        public void SetInfo(TipStatComponent.GlobalParameters parameters, bool autoShow)
        {
            var p = new Parameters(parameters, this.previousParameters);
            
            this.SetInfo(p, autoShow);

            // Stored after the update so the next call measures deltas against this one.
            this.previousParameters = parameters;
        }

        public void SetInfo(Parameters parameters, bool autoShow)
        {
            var noChanges = true;
            if (this.firstTime == false)
            {
                this.firstTime = true;
                noChanges = false;
            }

            this.shield.SetValue(parameters.shield, noChanges: noChanges);
            this.attack.SetValue(parameters.attack, noChanges: noChanges);
            this.speed.SetValue(parameters.speed, noChanges: noChanges);
            
            if (autoShow == true &&
                BaseManager<UsersManager>.instance.settings.drawTipsStat == true)
            {
                // Any nonzero scaled delta opens the full view; deltas that round to zero do not.
                if (parameters.attackDelta != 0 ||
                    parameters.shieldDelta != 0 ||
                    parameters.speedDelta != 0)
                {
                    this.ShowContent(() => {
                        
                        // Runs when the full view finishes showing. Clearing earlier tweens
                        // restarts the countdown when updates arrive in quick succession.
                        TweenerGlobal.instance.removeTweens(this);

                        // A tween from 0 to 0 serves only as a timer: after delayToAutoHide
                        // seconds its completion hides the full view.
                        TweenerGlobal.instance.addTween(this, this.delayToAutoHide, 0f, 0f).
                            tag(this).
                            onComplete(() => {
                           
                            this.HideContent();

                        });
                    });
                }
            }
        }
    }
}
