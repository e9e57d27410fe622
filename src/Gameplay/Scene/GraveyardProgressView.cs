/*
 * Shows a progress value as a row of sprites whose alpha fades toward full once progress reaches
 * each sprite's share. Start creates one Indicator per non-null sprite and splits 0 to 1 evenly
 * among them, SetGraveProgress passes the same values to all, and Update eases each alpha every
 * frame. Update and SetGraveProgress need Start to have built the indicator array.
 */
namespace MW2.Gameplay.Scene
{
    using System.Linq;
    using UnityEngine;

    public class GraveyardProgressView : MonoBehaviour
    {
        private Indicator[] indicatorHandlers;
        
        public SpriteRenderer[] indicators;

        public float switchDuration = 1f;

        private void Start()
        {
            this.InitInidicators();
        }

        private void InitInidicators()
        {
            // Null entries are dropped, so the shares depend on the count of real sprites; with 4
            // of them the interval is 0.25 and indicator 2 gets a max of 0.75.
            var notNullIndicators = indicators.Where(x => x != null).ToList();
            
            indicatorHandlers = new Indicator[notNullIndicators.Count];
            
            // With no sprites the array stays empty and both loops do nothing.
            if (notNullIndicators.Count == 0) return;
            
            var interval = 1f / notNullIndicators.Count;
            
            for (var i = 0; i < notNullIndicators.Count; i++)
            {
                var min = i * interval;
                var max = (i + 1) * interval;
                indicatorHandlers[i] = new Indicator(notNullIndicators[i], this.switchDuration, min, max);
            }
        }

        private void Update()
        {
            for (var i = 0; i < this.indicatorHandlers.Length; i++)
            {
                this.indicatorHandlers[i].Update(Time.deltaTime);
            }
        }

        public void SetGraveProgress(float progress, float readyProgress)
        {
            for (var i = 0; i < this.indicatorHandlers.Length; i++)
            {
                this.indicatorHandlers[i].SetProgress(progress, readyProgress);
            }
        }

        private class Indicator
        {
            private readonly SpriteRenderer spriteRenderer;
            private readonly float maxValue;
            private readonly float switchDuration;

            private float currentProgress;
            private float targetProgress;
            private bool isReady;

            public Indicator(SpriteRenderer renderer, float switchDuration, float min, float max)
            {
                spriteRenderer = renderer;
                this.switchDuration = switchDuration;
                this.maxValue = max;
            }

            /// <summary>
            /// A readyProgress of 0 or more sets alpha directly, clamped, with no easing; otherwise
            /// the target is 1 once progress reaches maxValue, so max 0.5 and progress 0.5 give 1.
            /// </summary>
            public void SetProgress(float progress, float readyProgress)
            {
                if (readyProgress >= 0f)
                {
                    currentProgress = Mathf.Clamp01(readyProgress);
                    isReady = true;
                }
                else
                {
                    targetProgress = progress >= maxValue ? 1f : 0f;
                    isReady = false;
                }
            }

            /// <summary>
            /// switchDuration acts as alpha change per second: with rate 1, dt 0.1, current 0 and
            /// target 1, preDiff is 10, so alpha rises by 0.1 per frame, and it snaps once the rest
            /// fits in one frame.
            /// </summary>
            public void Update(float deltaTime)
            {
                if (!isReady)
                {
                    // A frame with zero delta time is skipped so the division below never divides
                    // by zero.
                    if (deltaTime <= 0)
                    {
                        return;
                    }
                    
                    var diff = targetProgress - currentProgress;
                    var preDiff = diff / deltaTime;
                    
                    if (Mathf.Abs(preDiff) <= this.switchDuration)
                    {
                        currentProgress = this.targetProgress;
                    }
                    else
                    {
                        currentProgress += (Mathf.Sign(preDiff) * deltaTime * this.switchDuration);
                    }

                    var color = this.spriteRenderer.color;
                    color.a = currentProgress;
                    this.spriteRenderer.color = color;
                }
                else
                {
                    var color = this.spriteRenderer.color;
                    color.a = currentProgress;
                    this.spriteRenderer.color = color;
                }
            }
        }
    }
}
