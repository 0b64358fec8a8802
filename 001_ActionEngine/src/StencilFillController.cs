/*
 * Fades an object in and out in a chosen color while drawing it with its own stencil reference.
 * Awake gives the renderer a private material copy, applies stencilId and hides the object. Show
 * and Hide tween the ColorMultiplier color's alpha, and each first kills the tween that is still
 * running.
 */
using UnityEngine;
using DG.Tweening;

[RequireComponent(typeof(ColorMultiplier))]
public class StencilFillController : MonoBehaviour
{
    [SerializeField]
    int stencilId;

    Renderer renderer_;
    ColorMultiplier color_;
    int stencilRefId_;
    Material material_;

    Tween tween_;

    private void Awake()
    {
        color_ = GetComponent<ColorMultiplier>();
        renderer_ = GetComponent<Renderer>();
        // The copy keeps the stencil value away from other renderers that share the original
        // material; OnDestroy destroys the copy.
        material_ = new Material(renderer_.sharedMaterial);
        material_.hideFlags = HideFlags.HideAndDontSave;
        renderer_.sharedMaterial = material_;
        stencilRefId_ = Shader.PropertyToID("_StencilRef");

        SetStencilId(stencilId);

        gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        if (material_ != null)
        {
            DestroyImmediate(material_);
        }
    }

    public Color Color
    {
        get { return color_.color; }
        set { color_.color = value; }
    }

    public void Show(Color color)
    {
        gameObject.SetActive(true);
        TweenEx.KillIfExists(tween_);
        Color = color.SetAlpha(0f);
        tween_ = DOTween.To(
            () => Color,
            (x) =>
            {
                Color = x;
            },
            color, 0.5f
        ).OnKill(() =>
        {
            tween_ = null;
        });
    }

    public void Hide()
    {
        TweenEx.KillIfExists(tween_);
        tween_ = DOTween.To(
            () => Color,
            x =>
            {
                Color = x;
            },
            Color.SetAlpha(0f), 0.5f
        ).OnComplete(() =>
        {
            // This runs only on completion, so if Show kills this fade, the object stays active.
            gameObject.SetActive(false);
        }).OnKill(() =>
        {
            tween_ = null;
        });
    }

    public void SetStencilId(int value)
    {
        // Ignored until Awake has created the material.
        if (material_ == null) return;
        material_.SetInt(stencilRefId_, value);
    }
}
