// Stand-in for DOTween (DG.Tweening): ShortcutExtensions, the DO* shortcuts on Transform, RectTransform, Graphic, Image, SpriteRenderer, CanvasGroup, and DOKill.
using System;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Each shortcut tweens one property of its target from the value it has when the tween starts (after any
    /// delay) to the end value; the target is the tween's target, for DOTween.Kill and DOKill.
    /// </summary>
    public static class ShortcutExtensions
    {
        // ---- Transform ----

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            // DOTween's DOMove and its X, Y, Z and local forms also take an optional snapping
            // argument that rounds values to whole numbers; this stub has none, so values are
            // never snapped.
            return Make(target, () => target.position, v => target.position = v, endValue, duration);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return Make(target, () => target.position.x, x => target.position = WithX(target.position, x), endValue, duration);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return Make(target, () => target.position.y, y => target.position = WithY(target.position, y), endValue, duration);
        }

        public static Tweener DOMoveZ(this Transform target, float endValue, float duration)
        {
            return Make(target, () => target.position.z, z => target.position = WithZ(target.position, z), endValue, duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return Make(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return Make(target, () => target.localPosition.x, x => target.localPosition = WithX(target.localPosition, x), endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return Make(target, () => target.localPosition.y, y => target.localPosition = WithY(target.localPosition, y), endValue, duration);
        }

        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration)
        {
            return Make(target, () => target.localPosition.z, z => target.localPosition = WithZ(target.localPosition, z), endValue, duration);
        }

        /// <summary>Rotates to the given world euler angles: the short way with Fast, by the full difference with
        /// FastBeyond360.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            var t = new TweenerCore<Vector3>(() => target.eulerAngles, v => target.rotation = Quaternion.Euler(v),
                endValue, duration, TweenMath.Lerp, TweenMath.Add);
            return Rotation(t, target, mode);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            var t = new TweenerCore<Vector3>(() => target.localEulerAngles, v => target.localRotation = Quaternion.Euler(v),
                endValue, duration, TweenMath.Lerp, TweenMath.Add);
            return Rotation(t, target, mode);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Make(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return Make(target, () => target.localScale.x, x => target.localScale = WithX(target.localScale, x), endValue, duration);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return Make(target, () => target.localScale.y, y => target.localScale = WithY(target.localScale, y), endValue, duration);
        }

        public static Tweener DOScaleZ(this Transform target, float endValue, float duration)
        {
            return Make(target, () => target.localScale.z, z => target.localScale = WithZ(target.localScale, z), endValue, duration);
        }

        /// <summary>Shakes the local position around where it is, strength units at most, vibrato shakes a second,
        /// fading out and ending where it began.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f)
        {
            var t = new ShakeTweener(() => target.localPosition, v => target.localPosition = v,
                duration, strength, vibrato, randomness);
            t.target = target;
            return t;
        }

        /// <summary>Shakes the local rotation by up to strength degrees on each axis.</summary>
        public static Tweener DOShakeRotation(this Transform target, float duration, float strength = 90f, int vibrato = 10, float randomness = 90f)
        {
            var t = new ShakeTweener(() => target.localEulerAngles, v => target.localRotation = Quaternion.Euler(v),
                duration, strength, vibrato, randomness);
            t.target = target;
            return t;
        }

        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f)
        {
            var t = new ShakeTweener(() => target.localScale, v => target.localScale = v,
                duration, strength, vibrato, randomness);
            t.target = target;
            return t;
        }

        // ---- RectTransform ----

        public static Tweener DOSizeDeltaX(this RectTransform target, float endValue, float duration)
        {
            return Make(target, () => target.sizeDelta.x,
                x => target.sizeDelta = new Vector2(x, target.sizeDelta.y), endValue, duration);
        }

        public static Tweener DOSizeDeltaY(this RectTransform target, float endValue, float duration)
        {
            return Make(target, () => target.sizeDelta.y,
                y => target.sizeDelta = new Vector2(target.sizeDelta.x, y), endValue, duration);
        }

        // ---- UI Graphic, Image; SpriteRenderer; CanvasGroup ----

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return Make(target, () => target.color, c => target.color = c, endValue, duration);
        }

        /// <summary>Tweens the colour's alpha only.</summary>
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Make(target, () => target.color.a, a => target.color = WithAlpha(target.color, a), endValue, duration);
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            return Make(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return Make(target, () => target.color.a, a => target.color = WithAlpha(target.color, a), endValue, duration);
        }

        /// <summary>The end value is kept within 0..1.</summary>
        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            endValue = Math.Max(0f, Math.Min(1f, endValue));
            return Make(target, () => target.fillAmount, f => target.fillAmount = f, endValue, duration);
        }

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return Make(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return Make(target, () => target.color.a, a => target.color = WithAlpha(target.color, a), endValue, duration);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Make(target, () => target.alpha, a => target.alpha = a, endValue, duration);
        }

        // ---- any Component ----

        /// <summary>Kills the tweens that have this component as target or id; returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        // ---- helpers ----

        static Tweener Make(object target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return DOTween.To(getter, setter, endValue, duration).SetTarget(target);
        }

        static Tweener Make(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return DOTween.To(getter, setter, endValue, duration).SetTarget(target);
        }

        static Tweener Make(object target, DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return DOTween.To(getter, setter, endValue, duration).SetTarget(target);
        }

        static Tweener Rotation(TweenerCore<Vector3> t, Transform target, RotateMode mode)
        {
            t.target = target;
            if (mode == RotateMode.Fast)
            {
                t.adjustEnd = ShortestAngles;
            }
            return t;
        }

        // Each axis turns by the difference wrapped into -180..180 degrees.
        static Vector3 ShortestAngles(Vector3 start, Vector3 end)
        {
            return new Vector3(start.x + WrapAngle(end.x - start.x), start.y + WrapAngle(end.y - start.y),
                start.z + WrapAngle(end.z - start.z));
        }

        static float WrapAngle(float a)
        {
            a %= 360f;
            if (a > 180f) a -= 360f;
            if (a <= -180f) a += 360f;
            return a;
        }

        static Vector3 WithX(Vector3 v, float x)
        {
            return new Vector3(x, v.y, v.z);
        }

        static Vector3 WithY(Vector3 v, float y)
        {
            return new Vector3(v.x, y, v.z);
        }

        static Vector3 WithZ(Vector3 v, float z)
        {
            return new Vector3(v.x, v.y, z);
        }

        static Color WithAlpha(Color c, float a)
        {
            return new Color(c.r, c.g, c.b, a);
        }
    }

    /// <summary>
    /// A shake: from the value at the start, through vibrato-per-second random offsets of up to strength (each
    /// turned from the opposite of the last by up to randomness degrees, shrinking towards the end), back to
    /// the start value.
    /// </summary>
    internal sealed class ShakeTweener : Tweener
    {
        /// <summary>
        /// The generator has a fixed seed and is shared by every shake, so a run that makes the
        /// same shakes in the same order gets the same offsets each time, unlike DOTween, whose
        /// shakes draw from Unity's random generator.
        /// </summary>
        static readonly System.Random random_ = new System.Random(20160101);

        readonly Func<Vector3> getter_;
        readonly Action<Vector3> setter_;
        readonly Vector3[] offsets_;
        Vector3 start_;

        internal ShakeTweener(Func<Vector3> getter, Action<Vector3> setter, float duration, float strength,
            int vibrato, float randomness)
            : base(duration)
        {
            getter_ = getter;
            setter_ = setter;
            int shakes = Math.Max(2, (int)(vibrato * duration));
            offsets_ = new Vector3[shakes + 1];
            var dir = RandomUnit();
            for (int i = 1; i < shakes; i++)
            {
                // Every shake here fades out to nothing. DOTween's shake shortcuts instead take a
                // fadeOut argument that can turn the fade off, and a snapping argument; this stub
                // has neither.
                float fade = 1f - (float)(i - 1) / (shakes - 1);
                offsets_[i] = Scale(dir, strength * fade);
                dir = Turn(Scale(dir, -1f), randomness);
            }
            offsets_[0] = new Vector3(0f, 0f, 0f);
            offsets_[shakes] = new Vector3(0f, 0f, 0f);
        }

        internal override void Startup()
        {
            start_ = getter_();
        }

        internal override void Apply(float e)
        {
            if (TargetGone)
            {
                return;
            }
            if (e < 0f) e = 0f;
            if (e > 1f) e = 1f;
            int segments = offsets_.Length - 1;
            float pos = e * segments;
            int i = Math.Min((int)pos, segments - 1);
            var offset = TweenMath.Lerp(offsets_[i], offsets_[i + 1], pos - i);
            setter_(TweenMath.Add(start_, offset));
        }

        internal override void MakeFrom(bool relative)
        {
        }

        static Vector3 Scale(Vector3 v, float k)
        {
            return new Vector3(v.x * k, v.y * k, v.z * k);
        }

        static Vector3 RandomUnit()
        {
            while (true)
            {
                var v = new Vector3((float)random_.NextDouble() * 2f - 1f, (float)random_.NextDouble() * 2f - 1f,
                    (float)random_.NextDouble() * 2f - 1f);
                float len = (float)Math.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z);
                if (len > 0.01f && len <= 1f)
                {
                    return Scale(v, 1f / len);
                }
            }
        }

        // Turns unit vector dir by a random angle of up to maxDegrees towards a random side.
        static Vector3 Turn(Vector3 dir, float maxDegrees)
        {
            var u = RandomUnit();
            float d = u.x * dir.x + u.y * dir.y + u.z * dir.z;
            var w = new Vector3(u.x - d * dir.x, u.y - d * dir.y, u.z - d * dir.z);
            float len = (float)Math.Sqrt(w.x * w.x + w.y * w.y + w.z * w.z);
            if (len < 1e-4f)
            {
                return dir;
            }
            w = Scale(w, 1f / len);
            double angle = (random_.NextDouble() * 2.0 - 1.0) * maxDegrees * Math.PI / 180.0;
            float c = (float)Math.Cos(angle);
            float s = (float)Math.Sin(angle);
            return new Vector3(dir.x * c + w.x * s, dir.y * c + w.y * s, dir.z * c + w.z * s);
        }
    }
}
