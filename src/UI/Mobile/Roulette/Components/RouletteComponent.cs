/*
 * Spins a carousel-based prize wheel. While autoSpin is set, LateUpdate advances the carousel
 * value every frame. SetInfo starts the spin at once, and Stop moves the carousel to the prize
 * index and ends it.
 */
using MW2.Managers;
using UnityEngine.UI.Windows.Components;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.UI.Mobile.Roulette.Components
{
    using UnityEngine.UI.Windows;
    using UnityEngine.UI.Windows.Components;
    using UnityEngine.UI.Windows.Plugins.Flow;
    using UnityEngine.UI.Windows.Plugins.Localization;


    public class RouletteComponent : UnityEngine.UI.Windows.WindowComponent
    {

        public ButtonComponent buttonComponent;
        public CarouselComponent carouselComponent;

        private bool autoSpin = false;
        /// <summary>
        /// Carousel value units added per second; at 2 and 60 frames per second, each frame adds
        /// about 0.033.
        /// </summary>
        public float autoSpinSpeed = 2f;

        /// <summary>
        /// Index Stop is waiting for; -1 before any Stop.
        /// </summary>
        private int awaitIndex = -1;

        public void SetInfo(Data.Item[] items, System.Action doButtonPress)
        {
            // Each press spins the wheel again, so the next Stop shows the new prize.
            this.buttonComponent.SetCallback(() => { this.autoSpin = true; doButtonPress(); });

            this.autoSpin = true;
        }

        /// <summary>
        /// Only the first Stop after SetInfo or a press has an effect. Later calls return early
        /// because autoSpin is already false.
        /// </summary>
        public void Stop(int index)
        {
            if (this.autoSpin == false) return;

            this.awaitIndex = index;
            // Subscribed before the value changes; OnItemSelected drops the subscription once the
            // carousel reports this index.
            this.carouselComponent.onItemSelected += OnItemSelected;
            this.carouselComponent.value = index;

            this.autoSpin = false;
        }

        void OnItemSelected(int index, WindowComponent component)
        {
            if (this.awaitIndex == index)
            {
                this.carouselComponent.onItemSelected -= OnItemSelected;
            }
        }

        public void LateUpdate()
        {
            if (this.autoSpin == true)
            {
                // Scaled by frame time so the spin speed does not depend on frame rate.
                var dt = Time.deltaTime;
                var v = this.carouselComponent.value;
                v += dt * this.autoSpinSpeed;
                this.carouselComponent.value = v;
            }
        }

    }

}
