/*
 * Collectible pickups. The base class turns the first character touch into a collection: it marks
 * the object Used, reports it to the map's cookie manager, emits ICookieEvent and then calls the
 * subclass hook. Here that hook stops the idle loop, plays the disappear action and shows the
 * score effect.
 */
using UnityEngine;

public abstract class CookieFlatObjectBase : ActionFlatObject
{
    /// <summary>
    /// Points added on collection; subclasses also pick the big effect when it is above 1.
    /// </summary>
    public int score = 2;

    public override bool isFloatingObject { get { return true; } }

    protected override void OnInit()
    {
        base.OnInit();

        // Assignment replaces any handler already on the block.
        block.onCollideWithActor = OnCollideWithActor;
    }

    public bool OnCollideWithActor(ActorMovement actor)
    {
        var character = actor.GetComponent<Character>();
        if (character == null)
        {
            return false;
        }

        // Repeat touches are still reported as handled but collect nothing.
        if (this.Used)
            return true;

        // Set first so every later touch takes the early return above.
        this.Used = true;
        Parent.CookieFlatObjectManager.Collect(this);
        GameContext.Emit<ICookieEvent>(x => x.OnCookieTouched(this));

        OnCookieCollected();

        return true;
    }

    protected abstract void OnCookieCollected();
}

public sealed class CookieFlatObject : CookieFlatObjectBase, IMapNonAlignable
{
    public ParticleSystem normalParticle;

    [SerializeField]
    Material opaqueMaterial;

    [SerializeField]
    Material transparentMaterial;

    [SerializeField]
    MeshRenderer cookieRenderer;

    [SerializeField]
    MeshRenderer glowRenderer;

    [SerializeField]
    Transform effectPivot;

    public GameObject pivot;
    public ActionObject disappearAction;
    public ActionObject normalAction;

    ActionConverter normalSeq_;

    Vector3 orgScale_ = Vector3.one;

    protected override void OnInit()
    {
        base.OnInit();

        orgScale_ = view.localScale;

        // A loop count of -1 with auto-kill off keeps this running until OnUninit or collection
        // kills it.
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
        // A score of 2 picks "CookieEffect"; 1 or less picks "SmallCookieEffect".
        var effectName = (score > 1) ? "CookieEffect" : "SmallCookieEffect";

        // Runs when the disappear action starts: stops the idle particle and loop and switches
        // both renderers to the transparent material.
        System.Action onStart = () =>
        {
            normalParticle.Stop();
            normalSeq_.Kill();

            cookieRenderer.sharedMaterial = this.transparentMaterial;
            glowRenderer.sharedMaterial   = this.transparentMaterial;
        };
        disappearAction.Set("onStart", onStart)
                       .Set("$effect_name", effectName)
                       .Create()
                       .Play();

        IncreaseEffect.Play( effectPivot, score );

        // 「collectedCookies」に金銀かりんとう獲得数を記録
        RecordManager.Incremental("collectedCookies", this.score);
    }

    #endregion
}
