// Stand-in for DOTween (DG.Tweening): Core.Easing.EaseManager, the easing formulas written from their math definitions.
using System;

namespace DG.Tweening.Core.Easing
{
    public static class EaseManager
    {
        const float HalfPi = (float)(Math.PI * 0.5);

        /// <summary>
        /// Eased progress (0 at the start, 1 at the end; Back leaves that range on the way) of a tween at
        /// time out of duration. A custom ease function, when given, is used instead of easeType.
        /// </summary>
        public static float Evaluate(Ease easeType, EaseFunction customEase, float time, float duration,
            float overshootOrAmplitude)
        {
            if (customEase != null)
            {
                return customEase(time, duration, overshootOrAmplitude, 0f);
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
                case Ease.InQuad:
                    return p * p;
                case Ease.InOutQuad:
                    if (p < 0.5f) return 2f * p * p;
                    return 1f - 2f * (1f - p) * (1f - p);
                case Ease.OutExpo:
                    return p >= 1f ? 1f : 1f - (float)Math.Pow(2, -10f * p);
                case Ease.InBack:
                    return p * p * ((s + 1f) * p - s);
                case Ease.OutBack:
                    {
                        float q = p - 1f;
                        return q * q * ((s + 1f) * q + s) + 1f;
                    }
                default:
                    // Unset and OutQuad: the default ease.
                    return 1f - (1f - p) * (1f - p);
            }
        }
    }
}
