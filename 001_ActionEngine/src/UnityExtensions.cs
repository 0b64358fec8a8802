using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Small helpers on Unity types.
/// </summary>
public static class UnityExtensions
{
    /// <summary>
    /// The same color with another alpha.
    /// </summary>
    public static Color SetAlpha(this Color color, float alpha)
    {
        color.a = alpha;
        return color;
    }

    /// <summary>
    /// Sets the alpha of the graphic's color and keeps its rgb.
    /// </summary>
    public static void SetAlpha(this Graphic graphic, float alpha)
    {
        var color = graphic.color;
        color.a = alpha;
        graphic.color = color;
    }

    /// <summary>
    /// The color moved toward its own gray (luminance) by amount: 0 keeps it, 1 is fully gray.
    /// Alpha is kept.
    /// </summary>
    public static Color ToGray(this Color color, float amount)
    {
        float gray = color.r * 0.299f + color.g * 0.587f + color.b * 0.114f;
        var grayColor = new Color(gray, gray, gray, color.a);
        return Color.Lerp(color, grayColor, amount);
    }

    /// <summary>
    /// Each component made non-negative.
    /// </summary>
    public static Vector3 Abs(this Vector3 v)
    {
        return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z));
    }

    public static void SetLocalX(this Transform transform, float x)
    {
        var position = transform.localPosition;
        position.x = x;
        transform.localPosition = position;
    }

    public static void SetLocalY(this Transform transform, float y)
    {
        var position = transform.localPosition;
        position.y = y;
        transform.localPosition = position;
    }

    public static void SetLocalZ(this Transform transform, float z)
    {
        var position = transform.localPosition;
        position.z = z;
        transform.localPosition = position;
    }

    /// <summary>
    /// Puts the transform under parent with the given local position, scale and rotation.
    /// </summary>
    public static void SetParent(this Transform transform, Transform parent, Vector3 localPosition, Vector3 localScale, Quaternion localRotation)
    {
        transform.SetParent(parent, false);
        transform.localPosition = localPosition;
        transform.localScale = localScale;
        transform.localRotation = localRotation;
    }

    public static void SetScaleX(this Transform transform, float x)
    {
        var scale = transform.localScale;
        scale.x = x;
        transform.localScale = scale;
    }

    /// <summary>
    /// Sets the x of anchoredPosition.
    /// </summary>
    public static void SetAnchorX(this RectTransform transform, float x)
    {
        var position = transform.anchoredPosition;
        position.x = x;
        transform.anchoredPosition = position;
    }

    /// <summary>
    /// Sets sizeDelta to the width and height.
    /// </summary>
    public static void SetSize(this RectTransform transform, float width, float height)
    {
        transform.sizeDelta = new Vector2(width, height);
    }

    /// <summary>
    /// Puts the object and all its children, active or not, on the layer.
    /// </summary>
    public static void SetLayerRecursively(this GameObject gameObject, int layer)
    {
        gameObject.layer = layer;
        var transform = gameObject.transform;
        for (int i = 0; i < transform.childCount; ++i)
        {
            transform.GetChild(i).gameObject.SetLayerRecursively(layer);
        }
    }

    /// <summary>
    /// Stops the coroutine on its owner when there is one, and returns null to clear the field
    /// that held it.
    /// </summary>
    public static Coroutine StopCoroutineSafely(this Coroutine coroutine, MonoBehaviour owner)
    {
        if (coroutine != null && owner != null)
        {
            owner.StopCoroutine(coroutine);
        }
        return null;
    }

    /// <summary>
    /// True for the first touch (finger 0) or the left mouse button, so a second finger is
    /// ignored.
    /// </summary>
    public static bool IsFirstFinger(this PointerEventData eventData)
    {
        return eventData.pointerId == 0 || eventData.pointerId == -1;
    }

    /// <summary>
    /// An attention shake over duration seconds, from scale 1 and no rotation: a tenth each at
    /// minScale turned by -rotation twice, then maxScale turning by +rotation and -rotation in
    /// turn, and back to the start.
    /// </summary>
    public static Tweener Tada(this Transform transform, float duration, Vector3 rotation, float minScale, float maxScale)
    {
        // Keyframes at each tenth of the time: scale, and the sign of the rotation.
        var scales = new[] { 1f, minScale, minScale, maxScale, maxScale, maxScale, maxScale, maxScale, maxScale, maxScale, 1f };
        var signs = new[] { 0f, -1f, -1f, 1f, -1f, 1f, -1f, 1f, -1f, 1f, 0f };

        float progress = 0f;
        return DOTween.To(() => progress, x =>
        {
            progress = x;
            float at = Mathf.Clamp01(x) * 10f;
            int i = Mathf.Min(9, (int)at);
            float t = at - i;
            float scale = Mathf.Lerp(scales[i], scales[i + 1], t);
            float sign = Mathf.Lerp(signs[i], signs[i + 1], t);
            transform.localScale = new Vector3(scale, scale, scale);
            transform.localRotation = Quaternion.Euler(rotation * sign);
        }, 1f, duration).SetEase(Ease.Linear);
    }
}
