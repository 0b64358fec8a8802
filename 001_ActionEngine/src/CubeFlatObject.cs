/*
 * Cube variant of the cookie pickup. It loops an idle action, and on collection it stops that
 * loop, switches its single renderer to transparent, plays the disappear action with a cube effect
 * name and shows the score effect. Unlike the cookie, it records no collection count.
 */
using UnityEngine;

public sealed class CubeFlatObject : CookieFlatObjectBase, IMapNonAlignable
{
    public ParticleSystem normalParticle;

    [SerializeField]
    Material opaqueMaterial;

    [SerializeField]
    Material transparentMaterial;

    [SerializeField]
    MeshRenderer cookieRenderer;

    [SerializeField]
    Transform effectPivot;

    public ActionObject disappearAction;
    public ActionObject normalAction;

    ActionConverter normalSeq_;

    Vector3 orgScale_ = Vector3.one;

    protected override void OnInit()
    {
        base.OnInit();

        orgScale_ = view.localScale;

        // Loops forever until killed on uninit or collection.
        normalSeq_ = normalAction.Create()
                           .SetAutoKill(false)
                           .SetLoops(-1)
                           .Play();
    }

    protected override void OnUninit()
    {
        if (normalSeq_ != null) normalSeq_.Kill();

        base.OnUninit();
    }

    #region ICookieEvent

    protected override void OnCookieCollected()
    {
        // A score above 1 picks "CubeEffect", otherwise "SmallCubeEffect".
        var effectName = (score > 1) ? "CubeEffect" : "SmallCubeEffect";

        System.Action onStart = () =>
        {
            normalParticle.Stop();
            normalSeq_.Kill();

            cookieRenderer.sharedMaterial = this.transparentMaterial;
        };
        disappearAction.Set("onStart", onStart)
                       .Set("$effect_name", effectName)
                       .Create()
                       .Play();

        IncreaseEffect.Play( effectPivot, score );
    }

    #endregion
}
