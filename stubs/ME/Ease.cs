// Stand-in for the ME plug-in: easing curves for tweens.
using System;

namespace ME {

    public sealed class Ease {

        public enum Type {
            Linear = 0,
            InElastic = 1,
            InOutElastic = 2,
            OutBounce = 3,
        }

        public static readonly Ease Linear = new Ease(t => t);

        public static readonly Ease InElastic = new Ease(t => {
            if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
            const float p = 0.3f;
            return -(float)(Math.Pow(2d, 10d * (t - 1f)) * Math.Sin((t - 1f - p / 4f) * (2d * Math.PI) / p));
        });

        public static readonly Ease InOutElastic = new Ease(t => {
            if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
            const float p = 0.45f;
            t = t * 2f - 1f;
            var wave = Math.Sin((t - p / 4f) * (2d * Math.PI) / p);
            if (t < 0f) return -0.5f * (float)(Math.Pow(2d, 10d * t) * wave);
            return (float)(Math.Pow(2d, -10d * t) * wave * 0.5d) + 1f;
        });

        public static readonly Ease OutBounce = new Ease(t => {
            const float k = 7.5625f;
            if (t < 1f / 2.75f) return k * t * t;
            if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return k * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return k * t * t + 0.9375f; }
            t -= 2.625f / 2.75f;
            return k * t * t + 0.984375f;
        });

        private readonly Func<float, float> curve;

        private Ease(Func<float, float> curve) {
            this.curve = curve;
        }

        public static Ease GetByType(Type type) {
            switch (type) {
                case Type.InElastic: return InElastic;
                case Type.InOutElastic: return InOutElastic;
                case Type.OutBounce: return OutBounce;
                default: return Linear;
            }
        }

        /// <summary>The value between from and to after time of duration (time is clamped to 0..duration).</summary>
        public float interpolate(float from, float to, float time, float duration) {
            var t = duration <= 0f ? 1f : Math.Clamp(time / duration, 0f, 1f);
            return from + (to - from) * this.curve(t);
        }

    }

}
