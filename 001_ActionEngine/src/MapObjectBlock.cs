/*
 * A collidable block inside a map object. It turns per-direction collision flags into a bit mask,
 * keeps one front-view and one side-view collider and activates the one that matches the current
 * view, and relays actor contact events to delegates. Collider selection happens at init and again
 * on every cull, and depends on billboard membership and on whether the block is turned about 90
 * degrees on Y. Platforms hook the public delegates, e.g. stand and exit. A single DisableEvents
 * call stops every relay.
 */
using UnityEngine;
using System;

/// <summary>
/// 캐릭터와 충돌체 판정이 가능한 블럭. 툴상에서는 충돌체가 보이도록 한다. 
/// </summary>
public class MapObjectBlock : MapObjectComponent
{
    //레이캐스트 찍으면서 자주사용하므로 초기부터 변수를 들고 있는걸 추천함.
    public enum CollisionType
    {
        /// <summary>
        /// Bit flags: the two Z bits make ALL_Z_COLLISION (0xC), and all four make ALL_COLLISION
        /// (0xF).
        /// </summary>
        NO_COLLISION = 0x0,
        X_COLLISION = 0x1,          //x방향 충돌
        Y_COLLISION = 0x2,			//y방향 충돌
        FRONT_Z_COLLISION = 0x4,	//앞쪽 z방향 충돌
        BACK_Z_COLLISION = 0x8,     //뒤쪽 z방향 충돌
        ALL_Z_COLLISION = 0xC,      //z방향 모두 충돌
        ALL_COLLISION = 0xF,        //모든 방향 충돌
    }

    // Properties

    public Type type;

    /// <summary>
    /// 반투명충돌(아래에서 볼때만)인지.
    /// </summary>
    public bool isSemitransparent;

    /// <summary>
    /// 움직일수 있는 블럭인지
    /// </summary>
    public bool isDynamic;

    /// <summary>
    /// 블럭이 사용할 방향별 콜라이더
    /// </summary>
    public GameObject colliderGameObject;
	public Collider frontViewCollider;
	public Collider sideViewCollider;

    public bool isStandable = true;

    public bool xCollision = true;
    public bool yCollision = true;
    public bool frontZCollision = true;
    public bool backZCollision = true;
	public bool asJumpingBoard = true;
	private bool active_ = true;
    public string blockName;
    private bool isEventEnabled_ = true;

    #region Events

    public Action<ActorMovement> onActorEnter;
    public Action<ActorMovement> onActorStand;
    public Action<ActorMovement> onActorExit;
    public Func<ActorMovement, bool> onCollideWithActor;
    public Action<ActorMovement> onExitActor;

    #endregion

    // Lifecycle

    protected override void OnInit()
    {
        GenerateColliders();
        SelectColliderBy(GameContext.ViewType);
    }

    /// <summary>
    /// 해당 블럭 충돌 타입을 가지고있는지
    /// </summary>
    public bool ContainsCollision(CollisionType collisionType)
    {
        CollisionType cType = GetCollisionType();
        // True when any requested bit is present, so asking for ALL_Z_COLLISION succeeds with only
        // the front z bit set.
        return (cType & collisionType) != 0;
    }

    /// <summary>
    /// 현재 블럭이 가진 충돌 타입 리턴
    /// </summary>
    public CollisionType GetCollisionType()
    {
        // Built from the four booleans, e.g. x and y on with both z off gives 0x3.
        CollisionType cType = CollisionType.NO_COLLISION;
        if (xCollision) cType |= CollisionType.X_COLLISION;
        if (yCollision) cType |= CollisionType.Y_COLLISION;
        if (frontZCollision) cType |= CollisionType.FRONT_Z_COLLISION;
        if (backZCollision) cType |= CollisionType.BACK_Z_COLLISION;
        return cType;
    }

    /// <summary>
    /// z방향 충돌 유무에 따른 쌓을수있는 타입. ALL_COLLISION or ALL_Z_COLLSIION
    /// </summary>
    public CollisionType GetFrontObstacleType()
    {
        CollisionType cType = GetCollisionType();
        // A block with no z bits yields ALL_COLLISION; a block with either z bit yields
        // ALL_Z_COLLISION.
        return ((cType & CollisionType.ALL_Z_COLLISION) == 0) ? CollisionType.ALL_COLLISION : CollisionType.ALL_Z_COLLISION;
    }
  
    private void GenerateColliders()
    {
        // With no collider object the block has no colliders, and the other collider methods also
        // return early; otherwise both view colliders must be assigned.
        if (colliderGameObject == null) return;

        Transform frontTr = frontViewCollider.transform;
        TransformScaler.ScaleZ(frontTr, frontTr.rotation);

        Transform sideTr = sideViewCollider.transform;
        TransformScaler.ScaleX(sideTr, sideTr.rotation);
    }

    protected bool IsViewForFrontCollider(ViewType viewType)
    {
        ViewType vmask = viewType.ViewMaskOf();
        bool validFront = vmask == ViewType.FRONT;

        //정방향을 바라보지 않을수있으므로, Y축 회전에 대한 검사를한다.
        //오일러 앵글 quirks(비정상)대응 예전 게임의 코드라서 어쩔수없이 이렇게 진행함..
        float eulerAngle = Mathf.Abs(transform.rotation.eulerAngles.y);
        // Detects a Y rotation within one degree of 90 or 270, e.g. 270 % 180 = 90 passes, while
        // 180 leaves a gap of 90 and fails. A rotated block swaps which collider faces the view.
        bool isRotated = Mathf.Abs(eulerAngle % 180f - 90f) <= 1f;

        // Billboard blocks always use the front collider, whatever the view or rotation.
        if (isBillboard)
            return true;
        if (isRotated)
            return !validFront;

        return validFront;
    }

    public Collider GetColliderBy(ViewType viewType)
    {
        if (colliderGameObject == null)
            return null;

        return IsViewForFrontCollider(viewType) ? (Collider)frontViewCollider : sideViewCollider;
    }

    protected void SelectColliderBy(ViewType viewType)
    {
        if (colliderGameObject == null)
            return;

        bool frontActive = IsViewForFrontCollider(viewType);
        // After this call exactly one of the two colliders is active.
        frontViewCollider.gameObject.SetActive(frontActive);
        sideViewCollider.gameObject.SetActive(!frontActive);
    }


	public void DisableEvents()
	{
		// No shown method turns events back on.
		isEventEnabled_ = false;
	}

	public bool colliderActive
	{
		get
		{
			// False whenever the block's GameObject is inactive in the hierarchy, even if the
			// collider object itself is active.
			if (!gameObject.activeInHierarchy)
				return false;

			if(colliderGameObject == null)
				return false;

			return colliderGameObject.activeSelf;
		}
		set
		{
			if(colliderGameObject == null)
				return;

			// Sets only the collider object, so the getter can still return false while the
			// hierarchy is inactive.
			colliderGameObject.SetActive(value);
		}

	}

	public bool active
	{
		get
		{
			if (!gameObject.activeInHierarchy)
				return false;

			return active_;
		}
		set
		{
			// The stored flag survives deactivation of the hierarchy, and the getter reports it
			// again once the GameObject is active.
			active_ = value;
		}
	}

	public override void OnObjectCulled(ViewType viewType)
    {
        base.OnObjectCulled(viewType);
        // Re-selects the collider on each cull, so it follows view changes.
        SelectColliderBy(viewType);
    }

    #region Event Handler

    public void OnActorEnter(ActorMovement actor)
    {
        if (isEventEnabled_ == false)
            return;

        if (onActorEnter != null)
            onActorEnter(actor);
    }

    public void OnActorStand(ActorMovement actor)
    {
        if (isEventEnabled_ == false)
            return;

        if (onActorStand != null)
            onActorStand(actor);
    }

    public void OnActorExit(ActorMovement actor)
    {
        if (isEventEnabled_ == false)
            return;

        if (onActorExit != null)
            onActorExit(actor);
    }

    public bool OnCollideWithActor(ActorMovement actor)
    {
        // Returns false when events are off or no handler is set; otherwise it returns the
        // handler's result.
        if (isEventEnabled_ == false)
            return false;

        if (onCollideWithActor != null)
            return onCollideWithActor(actor);
        return false;
    }

    public void OnExitActor(ActorMovement actor)
    {
        if (isEventEnabled_ == false)
            return;

        if (onExitActor != null)
            onExitActor(actor);
    }

    #endregion

    public enum Type
    {
        TYPE_SOLID_COLLIDER,

        TYPE_TRIGGER,
    }
}
