/*
 * Extension methods on Transform, RectTransform, Graphic, CanvasGroup, ScrollRect, Camera and
 * Light that build tweens and shakes through AE.Tween and AE.Shake. Each passes a getter lambda
 * and a setter lambda that capture the component. The property is therefore read and written live
 * on every tick of the returned action, not when the method is called. Single-axis variants read
 * the whole vector, replace one component and write it back.
 */
using System;
using ActionEngine;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tween shortcuts of the action engine on Unity components: each builds an action that eases one
/// property from the value it has when the action starts to the given value over duration seconds.
/// Their callers use them without importing ActionEngine, hence the global namespace.
/// </summary>
public static class ActionEngineExtensions
{
    // Transform: position

    public static ActionBase AEMove(this Transform tr, Vector3 to, float duration)
    {
        return Tween3(() => tr.position, v => tr.position = v, to, duration);
    }

    public static ActionBase AEMoveX(this Transform tr, float to, float duration)
    {
        // Writing back only x on the current position leaves y and z to whatever else moves them,
        // so an AEMoveY on the same transform can run alongside.
        return Tween1(() => tr.position.x, x => { var p = tr.position; p.x = x; tr.position = p; }, to, duration);
    }

    public static ActionBase AEMoveY(this Transform tr, float to, float duration)
    {
        return Tween1(() => tr.position.y, y => { var p = tr.position; p.y = y; tr.position = p; }, to, duration);
    }

    public static ActionBase AEMoveZ(this Transform tr, float to, float duration)
    {
        return Tween1(() => tr.position.z, z => { var p = tr.position; p.z = z; tr.position = p; }, to, duration);
    }

    /// <summary>
    /// Local variants work in parent space; otherwise they match the world ones.
    /// </summary>
    public static ActionBase AELocalMove(this Transform tr, Vector3 to, float duration)
    {
        return Tween3(() => tr.localPosition, v => tr.localPosition = v, to, duration);
    }

    public static ActionBase AELocalMoveX(this Transform tr, float to, float duration)
    {
        return Tween1(() => tr.localPosition.x, x => { var p = tr.localPosition; p.x = x; tr.localPosition = p; }, to, duration);
    }

    public static ActionBase AELocalMoveY(this Transform tr, float to, float duration)
    {
        return Tween1(() => tr.localPosition.y, y => { var p = tr.localPosition; p.y = y; tr.localPosition = p; }, to, duration);
    }

    public static ActionBase AELocalMoveZ(this Transform tr, float to, float duration)
    {
        return Tween1(() => tr.localPosition.z, z => { var p = tr.localPosition; p.z = z; tr.localPosition = p; }, to, duration);
    }

    // Transform: scale (local)

    public static ActionBase AEScale(this Transform tr, float to, float duration)
    {
        // A uniform float becomes (to, to, to), so all three axes end equal.
        return AEScale(tr, new Vector3(to, to, to), duration);
    }

    public static ActionBase AEScale(this Transform tr, Vector3 to, float duration)
    {
        return Tween3(() => tr.localScale, v => tr.localScale = v, to, duration);
    }

    public static ActionBase AEScaleX(this Transform tr, float to, float duration)
    {
        return Tween1(() => tr.localScale.x, x => { var s = tr.localScale; s.x = x; tr.localScale = s; }, to, duration);
    }

    public static ActionBase AEScaleY(this Transform tr, float to, float duration)
    {
        return Tween1(() => tr.localScale.y, y => { var s = tr.localScale; s.y = y; tr.localScale = s; }, to, duration);
    }

    public static ActionBase AEScaleZ(this Transform tr, float to, float duration)
    {
        return Tween1(() => tr.localScale.z, z => { var s = tr.localScale; s.z = z; tr.localScale = s; }, to, duration);
    }

    // Transform: rotation as euler angles; an absolute target is reached the short way, a relative
    // one (SetRelative) is turned as given, so 720 makes two turns.

    public static ActionBase AERotate(this Transform tr, Vector3 to, float duration)
    {
        // Unlike AEMove it passes true, marking the tween as angles; eulerAngles reads back in 0
        // to 360, so the short-way target is measured from that reading.
        return AE.Tween(() => tr.eulerAngles, v => tr.eulerAngles = v, to, duration, true);
    }

    public static ActionBase AELocalRotate(this Transform tr, Vector3 to, float duration)
    {
        return AE.Tween(() => tr.localEulerAngles, v => tr.localEulerAngles = v, to, duration, true);
    }

    // Transform: shakes, vibrato random offsets within strength over the duration, fading out and
    // ending on the base position (the position at start, or SetBaseValue).

    public static ActionBase AEShakePosition(this Transform tr, Vector3 strength, float vibrato, float duration)
    {
        // strength is per axis in position units, and the base is read when the shake starts
        // unless SetBaseValue was called on the returned action.
        return AE.Shake(() => tr.position, v => tr.position = v, strength, vibrato, duration);
    }

    public static ActionBase AEShakeLocalPosition(this Transform tr, Vector3 strength, float vibrato, float duration)
    {
        return AE.Shake(() => tr.localPosition, v => tr.localPosition = v, strength, vibrato, duration);
    }

    // RectTransform

    public static ActionBase AESizeDeltaX(this RectTransform tr, float to, float duration)
    {
        // Only the width of sizeDelta moves; height is kept as read each tick.
        return Tween1(() => tr.sizeDelta.x, x => { var s = tr.sizeDelta; s.x = x; tr.sizeDelta = s; }, to, duration);
    }

    public static ActionBase AEAnchorPos(this RectTransform tr, Vector2 to, float duration)
    {
        // Passes false, so the anchored position is a plain vector tween, not an angle one.
        return AE.Tween(() => tr.anchoredPosition, v => tr.anchoredPosition = v, to, duration, false);
    }

    // UI graphics (Image, Text, ...) and canvas groups

    public static ActionBase AEColor(this Graphic graphic, Color to, float duration)
    {
        // All four channels move, alpha included; AEFade below moves only alpha.
        return AE.Tween(() => graphic.color, c => graphic.color = c, to, duration);
    }

    public static ActionBase AEFade(this Graphic graphic, float to, float duration)
    {
        // Alpha only; the RGB channels are kept as read each tick.
        return Tween1(() => graphic.color.a, a => { var c = graphic.color; c.a = a; graphic.color = c; }, to, duration);
    }

    public static ActionBase AEFade(this CanvasGroup group, float to, float duration)
    {
        // CanvasGroup alpha applies to everything under the group at once.
        return Tween1(() => group.alpha, a => group.alpha = a, to, duration);
    }

    public static ActionBase AEHorizontalNormalizedPosition(this ScrollRect scrollRect, float to, float duration)
    {
        // 0 is the left end and 1 the right end of the scroll range.
        return Tween1(() => scrollRect.horizontalNormalizedPosition, x => scrollRect.horizontalNormalizedPosition = x, to, duration);
    }

    // Camera and lights

    public static ActionBase AEFov(this Camera camera, float to, float duration)
    {
        // Field of view is in degrees; with an orthographic camera it has no visible effect.
        return Tween1(() => camera.fieldOfView, f => camera.fieldOfView = f, to, duration);
    }

    public static ActionBase AEIntensity(this Light light, float to, float duration)
    {
        return Tween1(() => light.intensity, i => light.intensity = i, to, duration);
    }

    /// <summary>
    /// Tween1 and Tween3 pin the AE.Tween overload, so float and Vector3 lambdas bind without
    /// casts.
    /// </summary>
    static ActionBase Tween1(Func<float> getter, Action<float> setter, float to, float duration)
    {
        return AE.Tween(getter, setter, to, duration);
    }

    static ActionBase Tween3(Func<Vector3> getter, Action<Vector3> setter, Vector3 to, float duration)
    {
        return AE.Tween(getter, setter, to, duration);
    }
}
