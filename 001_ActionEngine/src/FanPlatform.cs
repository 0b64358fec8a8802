/*
 * A fan platform that lifts actors through a vertical force callback, registered with ActorPhysics
 * for as long as the platform is initialized. On each physics step the callback checks that the
 * wind is on and that a downward ray from just below the actor hits this fan's block first. It
 * then tags the actor and returns the fan force for that height. Culling decides whether the wind
 * runs and how long its particles look, and the wind flag it sets also gates the force. Particle
 * settings are captured at init, so later scaling always starts from the original values.
 */
using UnityEngine;

/// <summary>
/// 밟았을때 레이캐스팅 해서 위로 캐릭터를 올려준다... 레이저를 맞는 객체가 달라진다..
/// </summary>
public sealed class FanPlatform : BasePlatform 
{
    /// <summary>
    /// 클리어 조건을 충족시키기 위해 조작하는 태그들 모음.
    /// </summary>
    public const string ON_TOP_OF_FAN_TAG = "ON_TOP_OF_FAN";
    public const string STEP_ON_FAN_TAG= "STEP_ON_FAN";

    public GameObject effects;
    public ParticleSystem wind;
    public ParticleSystem dust;

    /// <summary>
    /// One key object per fan, passed as the tagger to the actor's tag methods; one is for the
    /// on-top tag and one for the stepped-on tag.
    /// </summary>
    readonly object topTagger_ = new object();
    readonly object stepTagger_ = new object();

    float wind_lifetime_;
    float wind_veloScale_;
    float dust_lifetime_;
    ParticleSystemRenderer wind_r_;

    /// <summary>
    /// Mirrors particle emission; while it is false the force callback returns zero and removes
    /// both tags.
    /// </summary>
    bool windEmission_;

    // Lifecycle

    protected override void OnInit()
    {
        base.OnInit();

        wind_r_ = wind.GetComponent<Renderer>() as ParticleSystemRenderer;
        wind_lifetime_ = wind.startLifetime;
        wind_veloScale_ = wind_r_.velocityScale;
        dust_lifetime_ = dust.startLifetime;

        // Paired with the removal in OnUninit; without it the callback would keep running for a
        // destroyed fan.
        ActorPhysics.AddVerticalForceFunc(VerticalForceFunc);
    }

    protected override void OnUninit()
    {
        base.OnUninit();

        ActorPhysics.RemoveVerticalForceFunc(VerticalForceFunc);
    }

    private float VerticalForceFunc(ActorMovement actor, float dt)
    {
        if (!PrimaryBlock.colliderActive || !windEmission_)
        {
            actor.RemoveTag(topTagger_);
            actor.RemoveTag(stepTagger_);
            return 0;
        }

        RaycastHit bcheckHit;
        // The ray starts 0.37 units below the actor's position and points down. The first block it
        // hits must be this fan's primary block, so any block in between shields the actor.
        var blockHit = ViewCollisionCaster.Instance.RaycastBlock(actor.Position + Vector3.down * 0.37f, Vector3.down, out bcheckHit);
        if (blockHit != PrimaryBlock)
        {
            actor.RemoveTag(topTagger_);
            actor.RemoveTag(stepTagger_);
            return 0;
        }

        int flyingDistance = GameConfig.Default.fanPlatformFlyDistance;
        float distanceToBlock = bcheckHit.distance;

        // The on-top tag follows the controllability test on every call, so it is removed as soon
        // as the actor leaves the controllable band.
        if (ActorPhysics.CalculateIsActorControllableOnFan(actor, distanceToBlock, flyingDistance))
        {
            if (!actor.HasTagger(topTagger_))
                actor.SetTag(topTagger_, ON_TOP_OF_FAN_TAG);
        }
        else
        {
            actor.RemoveTag(topTagger_);
        }

        // The step tag and the record count are set once per visit. The count rises again only
        // after the tag has been removed, which happens when the actor leaves the fan's ray or the
        // wind stops.
        if (!actor.HasTagger(stepTagger_))
        {
            RecordManager.Incremental("steppedOnFan", 1);
            actor.SetTag(stepTagger_, STEP_ON_FAN_TAG);
        }

        return ActorPhysics.CalculateFanForce(actor, dt, distanceToBlock, flyingDistance);
    }

    private void SetParticleEmission(bool emission)
    {
        wind.enableEmission = emission;
        dust.enableEmission = emission;
        windEmission_ = emission;
    }

    /// <summary>
    /// Multiplying the cached originals keeps scales from compounding, e.g. an original lifetime of
    /// 2 becomes 0.9 at scale 0.45 and returns to 2 at scale 1.
    /// </summary>
    private void SetParticleLengthScale(float scale)
    {
        wind.startLifetime = wind_lifetime_ * scale;
        wind_r_.velocityScale = wind_veloScale_ * scale;
        dust.startLifetime = dust_lifetime_ * scale;
    }

    protected override void OnObjectCulled(ViewType viewType)
    {
        base.OnObjectCulled(viewType);

        bool colliderActive = PrimaryBlock.colliderActive;
        if (!colliderActive)
        {
            SetParticleEmission(false);
            return;
        }

        IntCoord viewPos = WorldPositionUtil.GetViewPos(worldPosition, viewType);
        // A non-semitransparent block with an active collider directly above stops the wind
        // entirely.
        MapObjectBlock upperBlock = Parent.FindFrontSolidBlock(viewType, viewPos.x, viewPos.y + 1, (b) => (!b.isSemitransparent));
        if (upperBlock != null && upperBlock.colliderActive)
            colliderActive = false;

        SetParticleEmission(colliderActive);
        if (!colliderActive)
            return;

        // 팬위에 바로 충돌체가 있는 경우(+1, z) -> 바람 끈다
        // 팬위에 2칸 이격 되어있으면서 팬위에 블럭이 아무것도 없는 경우(+2,!y) -> 바람을 45% 길이로 켠다.

        MapObjectBlock upper1 = Parent.FindFrontSolidBlock(viewType, viewPos.x, viewPos.y + 1);
        // The block one row up is kept only when its collision type is exactly Y_COLLISION; any
        // other combination counts as nothing there.
        if (upper1 != null && upper1.GetCollisionType() != MapObjectBlock.CollisionType.Y_COLLISION)
        {
            upper1 = null;
        }

        MapObjectBlock upper2 = Parent.FindFrontSolidBlock(viewType, viewPos.x, viewPos.y + 2, (b) => (!b.isSemitransparent));
        // An inactive block two rows up counts as no obstacle and forces full length.
        bool upper2NotActive = upper2 != null && !upper2.colliderActive;

        // Examples: nothing above gives scale 1; an active block two rows up gives 0.45; a kept
        // block one row up with nothing two rows up gives 0.45; the same case with an inactive
        // block two rows up gives 1.
        if ((upper2 != null || upper1 != null) && !upper2NotActive)
        {
            SetParticleLengthScale(0.45f);
        }
        else
        {
            SetParticleLengthScale(1);
        }
    }
}
