/*
 * Drives an animated HUD counter. Each setter changes the shown number or text only when the
 * passed seconds differ from the last seconds it saw. On each such change it picks a random
 * animation variant and fires the run trigger. A second text shows the localized description of a
 * mod type.
 */
using MW2.Database.Managers;
using MW2.Gameplay.Modules.Mods;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.Gameplay.HUD.Components
{
    public class CounterComponent : TextComponent
    {
        private const string ANIMATOR_RUN_TRIGGER = "Run";
        private const string ANIMATOR_RUN_INDEX = "Index";

        public TextComponent taskText;
        public Animator animator;

        public int maxIndex = 4;

        /// <summary>
        /// Last seconds value seen by any of the three setters. It starts at 0, so a first call
        /// with seconds 0 changes nothing.
        /// </summary>
        private int lastValue;

        public void SetMod(ModType modType)
        {
            this.taskText.SetText(
                DatabaseManager.GetSource<LocalizationKey>(
                    db => db.GetModTypeDescriptionLocalization(modType)
                    )
                );
        }

        public void SetCounterValue(int value, int seconds)
        {
            if (lastValue != seconds)
            {
                lastValue = seconds;

                this.ChangeAnimation();

                this.SetValue(value);
            }
        }

        public void SetCounterText(LocalizationKey text, int seconds)
        {
            if (lastValue != seconds)
            {
                lastValue = seconds;

                this.ChangeAnimation();

                this.SetText(text);
            }
        }

        public void SetCounterText(string text, int seconds)
        {
            if (lastValue != seconds)
            {
                lastValue = seconds;

                this.ChangeAnimation();

                this.SetText(text);
            }
        }

        public void ChangeAnimation()
        {
            // The integer overload of Random.Range excludes its upper bound, so with maxIndex 4
            // the animator index is 0 to 3.
            this.animator.SetInteger(ANIMATOR_RUN_INDEX, UnityEngine.Random.Range(0, maxIndex));
            this.animator.SetTrigger(ANIMATOR_RUN_TRIGGER);
        }
    }
}
