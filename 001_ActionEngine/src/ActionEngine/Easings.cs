namespace ActionEngine
{
    using UnityEngine;

    /// <summary>
    /// Robert Penner's easing curves as EasingFunc (progress 0..1 in, eased progress out).
    /// </summary>
    public static class Easings
    {
        const float DefaultOvershoot = 1.70158f;

        // Overshoot of the Back curves; SetOvershoot changes it for every Back easing.
        static float overshoot_ = DefaultOvershoot;

        public static readonly EasingFunc Linear = p => p;

        public static readonly EasingFunc QuadIn = p => p * p;
        public static readonly EasingFunc QuadOut = p => 1f - (1f - p) * (1f - p);
        public static readonly EasingFunc QuadInOut = p =>
            p < 0.5f ? 2f * p * p : 1f - 2f * (1f - p) * (1f - p);

        public static readonly EasingFunc QuartIn = p => p * p * p * p;
        public static readonly EasingFunc QuartOut = p =>
        {
            float q = 1f - p;
            return 1f - q * q * q * q;
        };

        public static readonly EasingFunc ExpoIn = p => p <= 0f ? 0f : Mathf.Pow(2f, 10f * (p - 1f));
        public static readonly EasingFunc ExpoOut = p => p >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * p);
        public static readonly EasingFunc ExpoInOut = p =>
        {
            if (p <= 0f) return 0f;
            if (p >= 1f) return 1f;
            return p < 0.5f
                ? 0.5f * Mathf.Pow(2f, 20f * p - 10f)
                : 1f - 0.5f * Mathf.Pow(2f, -20f * p + 10f);
        };

        public static readonly EasingFunc BackIn = p =>
        {
            float s = overshoot_;
            return p * p * ((s + 1f) * p - s);
        };
        public static readonly EasingFunc BackOut = p =>
        {
            float s = overshoot_;
            float q = p - 1f;
            return q * q * ((s + 1f) * q + s) + 1f;
        };
        public static readonly EasingFunc BackInOut = p =>
        {
            float s = overshoot_ * 1.525f;
            float t = p * 2f;
            if (t < 1f) {
                return 0.5f * (t * t * ((s + 1f) * t - s));
            }
            t -= 2f;
            return 0.5f * (t * t * ((s + 1f) * t + s) + 2f);
        };

        public static readonly EasingFunc BounceOut = p =>
        {
            const float n = 7.5625f;
            const float d = 2.75f;
            if (p < 1f / d) {
                return n * p * p;
            }
            if (p < 2f / d) {
                p -= 1.5f / d;
                return n * p * p + 0.75f;
            }
            if (p < 2.5f / d) {
                p -= 2.25f / d;
                return n * p * p + 0.9375f;
            }
            p -= 2.625f / d;
            return n * p * p + 0.984375f;
        };

        public static readonly EasingFunc ElasticOut = p =>
        {
            if (p <= 0f) return 0f;
            if (p >= 1f) return 1f;
            // Period 0.3 of the unit duration, amplitude 1.
            const float period = 0.3f;
            return Mathf.Pow(2f, -10f * p) * Mathf.Sin((p - period / 4f) * (2f * Mathf.PI) / period) + 1f;
        };

        /// <summary>
        /// Sets the overshoot of BackIn, BackOut and BackInOut (1.70158 by default, about 10%).
        /// </summary>
        public static void SetOvershoot(float overshoot)
        {
            overshoot_ = overshoot;
        }

        /// <summary>
        /// A curve that passes its target and settles on it like a soft spring: damping sets how
        /// fast the swing dies out, bounces how many half swings it makes. It is 0 at 0 and 1 at 1.
        /// </summary>
        public static EasingFunc Factory_SoftBounce(float damping, float bounces)
        {
            return p =>
            {
                if (p >= 1f) return 1f;
                return 1f - Mathf.Exp(-damping * p) * Mathf.Cos(bounces * Mathf.PI * p) * (1f - p);
            };
        }
    }
}
