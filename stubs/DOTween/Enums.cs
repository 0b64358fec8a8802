// Stand-in for DOTween (DG.Tweening): the enums and delegates the game uses (Ease, LoopType, RotateMode, TweenCallback, EaseFunction; Core.DOGetter/DOSetter).
namespace DG.Tweening
{
    /// <summary>Easing curves (the ones the game names). Unset means the default ease (OutQuad); the rest are
    /// the standard Penner curves.</summary>
    public enum Ease
    {
        Unset,
        Linear,
        InSine,
        InQuad,
        OutQuad,
        InOutQuad,
        OutExpo,
        InBack,
        OutBack,
    }

    /// <summary>How a looping tween starts each new loop: from the start again, or back and forth.</summary>
    public enum LoopType
    {
        Restart,
        Yoyo,
    }

    /// <summary>Fast takes the shortest way to the end angles; FastBeyond360 turns by the full difference.</summary>
    public enum RotateMode
    {
        Fast,
        FastBeyond360,
    }

    public delegate void TweenCallback();

    /// <summary>A custom ease: returns the eased 0..1 progress for time out of duration.</summary>
    public delegate float EaseFunction(float time, float duration, float overshootOrAmplitude, float period);
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);
}
