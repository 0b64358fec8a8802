// Stand-in for DOTween (DG.Tweening): Core.Easing.EaseManager, the easing formulas written from their math definitions.
using System;

namespace DG.Tweening.Core.Easing
{
    public static class EaseManager
    {
        const float HalfPi = (float)(Math.PI * 0.5);
        const float Pi = (float)Math.PI;
        const float TwoPi = (float)(Math.PI * 2);

        /// <summary>
        /// Eased progress (0 at the start, 1 at the end; Back and Elastic leave that range on the way) of a
        /// tween at time out of duration. A custom ease function, when given, is used instead of easeType.
        /// </summary>
        public static float Evaluate(Ease easeType, EaseFunction customEase, float time, float duration,
            float overshootOrAmplitude, float period)
        {
            if (customEase != null)
            {
                return customEase(time, duration, overshootOrAmplitude, period);
            }
            if (duration <= 0f)
            {
                return 1f;
            }
            if (time <= 0f)
            {
                time = 0f;
            }
            if (time >= duration)
            {
                time = duration;
            }
            float p = time / duration;
            float s = overshootOrAmplitude;
            switch (easeType)
            {
                case Ease.Linear:
                    return p;
                case Ease.InSine:
                    return 1f - (float)Math.Cos(p * HalfPi);
                case Ease.OutSine:
                    return (float)Math.Sin(p * HalfPi);
                case Ease.InOutSine:
                    return -0.5f * ((float)Math.Cos(Pi * p) - 1f);
                case Ease.InQuad:
                    return p * p;
                case Ease.InOutQuad:
                    if (p < 0.5f) return 2f * p * p;
                    return 1f - 2f * (1f - p) * (1f - p);
                case Ease.InCubic:
                    return p * p * p;
                case Ease.OutCubic:
                    return 1f - Pow(1f - p, 3);
                case Ease.InOutCubic:
                    if (p < 0.5f) return 4f * p * p * p;
                    return 1f - 4f * Pow(1f - p, 3);
                case Ease.InQuart:
                    return Pow(p, 4);
                case Ease.OutQuart:
                    return 1f - Pow(1f - p, 4);
                case Ease.InOutQuart:
                    if (p < 0.5f) return 8f * Pow(p, 4);
                    return 1f - 8f * Pow(1f - p, 4);
                case Ease.InQuint:
                    return Pow(p, 5);
                case Ease.OutQuint:
                    return 1f - Pow(1f - p, 5);
                case Ease.InOutQuint:
                    if (p < 0.5f) return 16f * Pow(p, 5);
                    return 1f - 16f * Pow(1f - p, 5);
                case Ease.InExpo:
                    return p <= 0f ? 0f : (float)Math.Pow(2, 10f * (p - 1f));
                case Ease.OutExpo:
                    return p >= 1f ? 1f : 1f - (float)Math.Pow(2, -10f * p);
                case Ease.InOutExpo:
                    if (p <= 0f) return 0f;
                    if (p >= 1f) return 1f;
                    if (p < 0.5f) return 0.5f * (float)Math.Pow(2, 20f * p - 10f);
                    return 1f - 0.5f * (float)Math.Pow(2, -20f * p + 10f);
                case Ease.InCirc:
                    return 1f - (float)Math.Sqrt(1f - p * p);
                case Ease.OutCirc:
                    return (float)Math.Sqrt(1f - (p - 1f) * (p - 1f));
                case Ease.InOutCirc:
                    if (p < 0.5f) return 0.5f * (1f - (float)Math.Sqrt(1f - 4f * p * p));
                    return 0.5f * ((float)Math.Sqrt(1f - (2f * p - 2f) * (2f * p - 2f)) + 1f);
                case Ease.InElastic:
                    {
                        if (p <= 0f) return 0f;
                        if (p >= 1f) return 1f;
                        float a, phase, ratio;
                        ElasticShape(duration, overshootOrAmplitude, period, 0.3f, out a, out phase, out ratio);
                        float q = p - 1f;
                        return -(a * (float)Math.Pow(2, 10f * q) * (float)Math.Sin((q - phase) * TwoPi / ratio));
                    }
                case Ease.OutElastic:
                    {
                        if (p <= 0f) return 0f;
                        if (p >= 1f) return 1f;
                        float a, phase, ratio;
                        ElasticShape(duration, overshootOrAmplitude, period, 0.3f, out a, out phase, out ratio);
                        return a * (float)Math.Pow(2, -10f * p) * (float)Math.Sin((p - phase) * TwoPi / ratio) + 1f;
                    }
                case Ease.InOutElastic:
                    {
                        if (p <= 0f) return 0f;
                        if (p >= 1f) return 1f;
                        float a, phase, ratio;
                        ElasticShape(duration, overshootOrAmplitude, period, 0.45f, out a, out phase, out ratio);
                        float q = 2f * p - 1f;
                        float wave = a * (float)Math.Sin((q - phase) * TwoPi / ratio);
                        if (q < 0f) return -0.5f * (float)Math.Pow(2, 10f * q) * wave;
                        return 0.5f * (float)Math.Pow(2, -10f * q) * wave + 1f;
                    }
                case Ease.InBack:
                    return p * p * ((s + 1f) * p - s);
                case Ease.OutBack:
                    {
                        float q = p - 1f;
                        return q * q * ((s + 1f) * q + s) + 1f;
                    }
                case Ease.InOutBack:
                    {
                        float s2 = s * 1.525f;
                        if (p < 0.5f)
                        {
                            float q = 2f * p;
                            return 0.5f * (q * q * ((s2 + 1f) * q - s2));
                        }
                        float r = 2f * p - 2f;
                        return 0.5f * (r * r * ((s2 + 1f) * r + s2) + 2f);
                    }
                case Ease.InBounce:
                    return 1f - BounceOut(1f - p);
                case Ease.OutBounce:
                    return BounceOut(p);
                case Ease.InOutBounce:
                    if (p < 0.5f) return 0.5f * (1f - BounceOut(1f - 2f * p));
                    return 0.5f * BounceOut(2f * p - 1f) + 0.5f;
                default:
                    // Unset and OutQuad: the default ease.
                    return 1f - (1f - p) * (1f - p);
            }
        }

        static float Pow(float v, int n)
        {
            float r = 1f;
            for (int i = 0; i < n; i++)
            {
                r *= v;
            }
            return r;
        }

        // The elastic wave: amplitude (at least 1), period as a ratio of the duration (defaultRatio when no
        // period is given) and the phase that puts the wave through 0 at the start.
        static void ElasticShape(float duration, float amplitude, float period, float defaultRatio,
            out float a, out float phase, out float ratio)
        {
            ratio = period > 0f ? period / duration : defaultRatio;
            a = amplitude;
            if (a < 1f)
            {
                a = 1f;
                phase = ratio / 4f;
            }
            else
            {
                phase = ratio / TwoPi * (float)Math.Asin(1f / a);
            }
        }

        // The bouncing ball: a fall then three shrinking parabolic hops, each landing at 1.
        static float BounceOut(float p)
        {
            const float k = 7.5625f;
            if (p < 1f / 2.75f)
            {
                return k * p * p;
            }
            if (p < 2f / 2.75f)
            {
                p -= 1.5f / 2.75f;
                return k * p * p + 0.75f;
            }
            if (p < 2.5f / 2.75f)
            {
                p -= 2.25f / 2.75f;
                return k * p * p + 0.9375f;
            }
            p -= 2.625f / 2.75f;
            return k * p * p + 0.984375f;
        }
    }
}
