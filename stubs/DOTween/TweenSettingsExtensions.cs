// Stand-in for DOTween (DG.Tweening): TweenSettingsExtensions, the chained settings, callbacks and Sequence building calls.
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null)
            {
                t.easeType = ease;
                t.customEase = null;
            }
            return t;
        }

        public static T SetEase<T>(this T t, EaseFunction customEase) where T : Tween
        {
            if (t != null)
            {
                t.customEase = customEase;
            }
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            if (t != null)
            {
                t.id = id;
            }
            return t;
        }

        /// <summary>Kill and Complete by target find the tween under this object.</summary>
        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            if (t != null)
            {
                t.target = target;
            }
            return t;
        }

        /// <summary>Waits this long before starting; for a tween put into a Sequence, it shifts its place there.</summary>
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null && t.sequenceParent == null)
            {
                t.delay = delay;
                t.delayDone = delay <= 0f;
            }
            return t;
        }

        /// <summary>-1 loops forever; 0 counts as 1.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (t != null && !t.rendered)
            {
                t.loops = loops < 0 ? -1 : (loops == 0 ? 1 : loops);
            }
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t != null && !t.rendered)
            {
                t.SetLoops(loops);
                t.loopType = loopType;
            }
            return t;
        }

        /// <summary>With true the tween runs on unscaled time (it goes on while Time.timeScale is 0).</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            if (t != null)
            {
                t.isIndependentUpdate = isIndependentUpdate;
            }
            return t;
        }

        /// <summary>With false the tween stays alive once complete, so it can be played or moved again.</summary>
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            if (t != null)
            {
                t.autoKill = autoKillOnCompletion;
            }
            return t;
        }

        /// <summary>The end value is taken as an offset from the value the tween starts from.</summary>
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
        {
            if (t != null && !(t is Sequence) && !t.rendered)
            {
                t.isRelative = isRelative;
            }
            return t;
        }

        /// <summary>Makes a FROM tween: the target jumps now to the given value (an offset from the current one when
        /// isRelative) and tweens back to where it was.</summary>
        public static Tweener From(this Tweener t, bool isRelative = false)
        {
            if (t != null && t.active && !t.rendered && !t.isFrom)
            {
                t.MakeFrom(isRelative);
            }
            return t;
        }

        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
            {
                t.onPlay = action;
            }
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
            {
                t.onUpdate = action;
            }
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
            {
                t.onComplete = action;
            }
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
            {
                t.onKill = action;
            }
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            return s.AppendTween(t);
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            return s.InsertTween(atPosition, t);
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            return s.AppendIntervalTime(interval);
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            return s.AppendCallbackAtEnd(callback);
        }

        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
        {
            return s.InsertCallbackAt(atPosition, callback);
        }
    }
}
