/*
 * Moves a box-shaped character by casting rays from the faces of its box before moving it, and
 * cuts each axis of the requested movement so the box stops skinWidth short of anything hit. Awake
 * builds a separate kinematic trigger BoxCollider object whose transform is the Position the rays
 * start from. Move(Vector3) splits a large movement into trials, and each trial runs MoveStep.
 * MoveStep compares a plain sweep with one raised by slopeLimit to climb small ledges, and then
 * snaps down onto nearby ground. Raycast lets a RaycastFilter on the hit rigidbody veto hits,
 * caching the lookup per body.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Direction is the ray's unit direction times the hit distance, so it holds the vector from the
/// ray start to the hit point.
/// </summary>
public struct CollideHitInfo
{
    public Collider collider;
    public Vector3 direction;

    public CollideHitInfo(Collider collider, Vector3 direction)
    {
        this.collider = collider;
        this.direction = direction;
    }
}

/// <summary>
/// Result of a sweep: the movement that fits, each touched collider once, which sides touched, and
/// whether the box landed on something below.
/// </summary>
public struct MovementResult
{
    public Vector3 finalMovement;
    public List<CollideHitInfo> collideHits;
    public CollisionFlags flags;
    public bool isGrounded;

    public MovementResult(Vector3 finalMovement, List<CollideHitInfo> collideHits, CollisionFlags flags, bool isGrounded)
    {
        this.finalMovement = finalMovement;
        this.collideHits = collideHits;
        this.flags = flags;
        this.isGrounded = isGrounded;
    }
}

public class PlatformerCharacterController : MonoBehaviour
{
    /// <summary>
    /// Cache keyed by rigidbody instance ID; a null value records that the body has no
    /// RaycastFilter, so GetComponent runs once per body.
    /// </summary>
    private Dictionary<int, RaycastFilter> raycastFilters = new Dictionary<int, RaycastFilter>(50);
    /// <summary>
    /// Scratch state reused by every sweep: it is cleared at the start of each Move(origin,
    /// halfSize, movement), and its hits are copied out into the result.
    /// </summary>
    private HashSet<int> collideHitIds_ = new HashSet<int>();
    private List<CollideHitInfo> collideHits_ = new List<CollideHitInfo>(10);

    private Ray ray_ = new Ray();
    /// <summary>
    /// A negative value marks the step length as not yet computed; the first Move call sets it.
    /// </summary>
    private float speedPerStep_ = -1.0f;

    private Vector3 start_;
    private Vector3 direction_;
    private RaycastHit hitInfo_;

    /// <summary>
    /// Center and size are copied to the collider only when it is created in Awake.
    /// </summary>
    public Vector3 center;
    public Vector3 size = Vector3.one;
    public LayerMask layerMask;
    /// <summary>
    /// Height used both for stepping up onto a ledge and for the downward snap that keeps the box
    /// on descending ground.
    /// </summary>
    public float slopeLimit = 0.08f;
    public float skinWidth = 0.08f;

    /// <summary>
    /// Grounded state from the last completed Move, which MoveStep reads to decide whether to snap
    /// down.
    /// </summary>
    private bool isGrounded_;
    public bool isGrounded
    {
        get
        {
            return isGrounded_;
        }
    }

    private BoxCollider cCollider_;
    private GameObject cGhostObj_;
    private Transform cColliderTr_;

    void Awake()
    {
        CreateCollider();
    }

    void OnDestroy()
    {
        DestroyCollider();
    }

    /// <summary>
    /// The collider object is a sibling with the same parent, layer, scale and position, not a
    /// child of this transform, so the Position setter moves both. The early return means a second
    /// call creates nothing.
    /// </summary>
    void CreateCollider()
    {
        if (cGhostObj_ != null)
            return;

        GameObject go = gameObject;
        Transform tr = transform;

        cGhostObj_ = new GameObject(go.name + "_physics");
        cGhostObj_.layer = go.layer;
        cColliderTr_ = cGhostObj_.transform;

        if (tr.parent != null)
            cColliderTr_.parent = tr.parent;

        cColliderTr_.localScale = tr.localScale;
        cColliderTr_.position = tr.position;

        cCollider_ = cGhostObj_.AddComponent<BoxCollider>();

        cCollider_.center = center;
        cCollider_.size = size;

        Rigidbody rigidbody = cGhostObj_.AddComponent<Rigidbody>();
        rigidbody.isKinematic = true;
        rigidbody.useGravity = false;

        cCollider_.isTrigger = true;
    }

    void DestroyCollider()
    {
        if (cGhostObj_ == null)
            return;

        DestroyImmediate(cGhostObj_);
    }

    /// <summary>
    /// Reads come from the collider object, because the sweeps start from there.
    /// </summary>
    public Vector3 Position
    {
        get
        {
            return cColliderTr_.position;
        }
        set
        {
            cColliderTr_.position = value;
            transform.position = value;
        }
    }

    /// <summary>
    /// Component-wise product; MoveStep passes Vector3.one, so the center comes back unchanged.
    /// </summary>
    Vector3 MulVector(Vector3 a, Vector3 b)
    {
        return new Vector3(
            a.x * b.x,
            a.y * b.y,
            a.z * b.z
            );
    }

    /// <summary>
    /// Returns true for any hit unless a RaycastFilter on the hit rigidbody rejects it.
    /// </summary>
    bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
    {
        bool hit = Physics.Raycast(ray, out hitInfo, distance, layerMask);
        if (!hit)
        {
            return false;
        }

        // A collider without a rigidbody has no filter and always counts as a hit.
        if (hitInfo.rigidbody == null)
        {
            return true;
        }

        int instanceId = hitInfo.rigidbody.GetInstanceID();
        RaycastFilter filter = null;
        // A cached null means the body was already checked and has no filter.
        if (raycastFilters.TryGetValue(instanceId, out filter))
        {
            if (filter == null)
            {
                return true;
            }

            return filter.Filter(ray, hitInfo, distance);
        }

        // First time this body is hit: the lookup result is cached even when it is null.
        filter = hitInfo.rigidbody.GetComponent<RaycastFilter>();
        raycastFilters.Add(instanceId, filter);
        if (filter == null)
        {
            return true;
        }

        bool result = filter.Filter(ray, hitInfo, distance);
        return result;
    }

    /// <summary>
    /// Casts three rays per axis in a fixed order. First two vertical passes run, one spread along
    /// x and one along z, and the smaller vertical move is kept. Then the x and z passes run at
    /// heights shifted by that vertical move, each starting from the same origin.
    /// </summary>
    MovementResult Move(Vector3 origin, Vector3 halfSize, Vector3 movement)
    {
        // Extra ray length of one percent of the half width; for halfSize.x 0.5 that is 0.005.
        float halfSizeRadius = halfSize.x * 0.01f;
        CollisionFlags flags = CollisionFlags.None;
        collideHits_.Clear();
        collideHitIds_.Clear();

        float moveY = movement.y;
        // Mathf.Sign returns 1 for 0, so a zero vertical move probes upward, can set Above, and
        // never sets grounded.
        float dirY = Mathf.Sign(moveY);
        bool isGrounded = false;
        
        direction_.x = 0f;
        direction_.y = dirY;
        direction_.z = 0f;

        for (int i = -1; i <= 1; i++)
        {
            start_.x = origin.x + halfSize.x * i;
            start_.y = origin.y + halfSize.y * dirY;
            start_.z = origin.z;

            ray_.origin = start_;
            ray_.direction = direction_;
            // Ray length is the move plus the skin plus the extra. Example: moveY -0.5, skin 0.08,
            // halfSize.x 0.5 gives 0.585. A hit at 0.3 gives currentMoveY (0.3 - 0.08) * -1 =
            // -0.22, which is shorter than 0.5, so moveY becomes -0.22.
            if (Raycast(ray_, out hitInfo_, Mathf.Abs(moveY) + skinWidth + halfSizeRadius, layerMask.value))
            {
                if (hitInfo_.distance > skinWidth)
                {
                    float currentMoveY = (hitInfo_.distance - skinWidth) * dirY;
                    // Move only if hit position is closer to current position
                    if (moveY * dirY > currentMoveY * dirY)
                    {
                        moveY = currentMoveY;
                    }
                }
                else
                {
                    // A hit inside the skin allows no vertical movement at all.
                    moveY = 0.0f;
                }

                // Grounded is set only when the vertical probe points down.
                if (dirY > 0)
                {
                    flags |= CollisionFlags.Above;
                }
                else
                {
                    flags |= CollisionFlags.Below;
                    isGrounded = true;
                }

                CollideHitInfo hit = new CollideHitInfo(
                    hitInfo_.collider,
                    direction_ * hitInfo_.distance
                    );

                // Each collider is recorded once per sweep, with the first ray that hit it.
                int id = hitInfo_.collider.GetInstanceID();

                if (!collideHitIds_.Contains(id))
                {
                    collideHitIds_.Add(id);
                    collideHits_.Add(hit);
                }
            }
        }

        float minDistanceY = moveY;
        float moveYSide = movement.y;

        float moveX = movement.x;
        float dirX = Mathf.Sign(moveX);

        for (int i = -1; i <= 1; i++)
        {
            start_.x = origin.x;
            start_.y = origin.y + halfSize.y * dirY;
            start_.z = origin.z + halfSize.z * i;

            ray_.origin = start_;
            ray_.direction = direction_;
            if (Raycast(ray_, out hitInfo_, Mathf.Abs(moveYSide) + skinWidth + halfSizeRadius, layerMask.value))
            {
                if (hitInfo_.distance > skinWidth)
                {
                    float currentMoveY = (hitInfo_.distance - skinWidth) * dirY;
                    // Move only if hit position is closer to current position
                    if (moveYSide * dirY > currentMoveY * dirY)
                    {
                        moveYSide = currentMoveY;
                    }
                }
                else
                {
                    moveYSide = 0.0f;
                }

                if (dirY > 0)
                {
                    flags |= CollisionFlags.Above;
                }
                else
                {
                    flags |= CollisionFlags.Below;
                    isGrounded = true;
                }

                CollideHitInfo hit = new CollideHitInfo(
                    hitInfo_.collider,
                    direction_ * hitInfo_.distance
                    );

                int id = hitInfo_.collider.GetInstanceID();

                if (!collideHitIds_.Contains(id))
                {
                    collideHitIds_.Add(id);
                    collideHits_.Add(hit);
                }
            }
        }

        // Keeps the vertical move of smaller size. With -0.22 from the first pass and -0.1 from
        // the second, 0.22 > 0.1, so minDistanceY becomes -0.1.
        if (minDistanceY * dirY > moveYSide * dirY)
        {
            minDistanceY = moveYSide;
        }

        // Side rays start on the moving face at bottom, middle and top heights, lifted by
        // minDistanceY so they test the height the box will end at.
        direction_.x = dirX;
        direction_.y = 0f;
        direction_.z = 0f;

        for (int i = -1; i <= 1; i++)
        {
            start_.x = origin.x + halfSize.x * dirX;
            start_.y = origin.y + halfSize.y * i + minDistanceY;
            start_.z = origin.z;

            ray_.origin = start_;
            ray_.direction = direction_;
            if (Raycast(ray_, out hitInfo_, Mathf.Abs(moveX) + skinWidth + halfSizeRadius, layerMask.value))
            {
                if (hitInfo_.distance > skinWidth)
                {
                    // The move is cut to stop skinWidth short of the hit.
                    moveX = (hitInfo_.distance - skinWidth) * dirX;
                }
                else
                {
                    moveX = 0.0f;
                }

                // Both the x and z passes report Sides.
                flags |= CollisionFlags.Sides;

                CollideHitInfo hit = new CollideHitInfo(
                    hitInfo_.collider,
                    direction_ * hitInfo_.distance
                    );

                int id = hitInfo_.collider.GetInstanceID();

                if (!collideHitIds_.Contains(id))
                {
                    collideHitIds_.Add(id);
                    collideHits_.Add(hit);
                }
            }
        }

        float moveZ = movement.z;
        float dirZ = Mathf.Sign(moveZ);

        direction_.x = 0f;
        direction_.y = 0f;
        direction_.z = dirZ;

        for (int i = -1; i <= 1; i++)
        {
            start_.x = origin.x;
            start_.y = origin.y + halfSize.y * i + minDistanceY;
            start_.z = origin.z + halfSize.z * dirZ;

            ray_.origin = start_;
            ray_.direction = direction_;
            if (Raycast(ray_, out hitInfo_, Mathf.Abs(moveZ) + skinWidth + halfSizeRadius, layerMask.value))
            {
                if (hitInfo_.distance > skinWidth)
                {
                    moveZ = (hitInfo_.distance - skinWidth) * dirZ;
                }
                else
                {
                    moveZ = 0.0f;
                }

                flags |= CollisionFlags.Sides;

                CollideHitInfo hit = new CollideHitInfo(
                    hitInfo_.collider,
                    direction_ * hitInfo_.distance
                    );

                int id = hitInfo_.collider.GetInstanceID();

                if (!collideHitIds_.Contains(id))
                {
                    collideHitIds_.Add(id);
                    collideHits_.Add(hit);
                }
            }
        }

        Vector3 result = new Vector3(
            moveX,
            minDistanceY,
            moveZ
            );

        // The list is copied because collideHits_ is cleared by the next sweep.
        return new MovementResult(
            result,
            new List<CollideHitInfo>(collideHits_), flags,
            isGrounded
            );
    }

    /// <summary>
    /// Every call starts from the current Position, and the returned vector is relative to that
    /// point.
    /// </summary>
    MovementResult MoveStep(Vector3 movement)
    {
        Vector3 halfSize = Vector3.zero + cCollider_.bounds.size * 0.5f;

        Vector3 origin = Position + MulVector(cCollider_.center, Vector3.one);

        MovementResult movementResult1 = Move(origin, halfSize, movement);
        // Second trial from slopeLimit higher, so a ledge lower than slopeLimit does not block it.
        MovementResult movementResult2 = Move(origin + new Vector3(0f, slopeLimit, 0f), halfSize, movement);

        // Trials are ranked by how far they travel along the requested horizontal direction.
        Vector3 cmpDir = movement;
        cmpDir.y = 0;

        float dist1 = Vector3.Dot(cmpDir, movementResult1.finalMovement);
        float dist2 = Vector3.Dot(cmpDir, movementResult2.finalMovement);

        Vector3 finalResultVec = Vector3.zero;
        List<CollideHitInfo> finalResultList = null;
        CollisionFlags finalResultFlags;
        bool finalResultIsGrounded = false;

        // The raised trial wins only if it gets farther and the plain trial was grounded. Example:
        // slopeLimit 0.08 and 0.3 sideways blocked at 0.1 by a 0.05 ledge: the raised trial gets
        // 0.3, then drops up to 0.08 from there. The result is that drop plus 0.08 up and 0.3
        // sideways.
        if (dist2 > dist1 && movementResult1.isGrounded)
        {
            Vector3 middlePoint = origin + new Vector3(0f, slopeLimit, 0f) + movementResult2.finalMovement;
            Vector3 gravity = new Vector3(0f, -slopeLimit, 0f);

            MovementResult gravityMomentResult = Move(middlePoint, halfSize, gravity);

            Vector3 movemnetResult = middlePoint + gravityMomentResult.finalMovement;

            finalResultList = gravityMomentResult.collideHits;
            finalResultVec = movemnetResult - origin;
            finalResultFlags = gravityMomentResult.flags;
            finalResultIsGrounded = gravityMomentResult.isGrounded;
        }
        else
        {
            finalResultList = movementResult1.collideHits;
            finalResultVec = movementResult1.finalMovement;
            finalResultFlags = movementResult1.flags;
            finalResultIsGrounded = movementResult1.isGrounded;

            // Walking off ground that was under the box in the last Move: probe down by
            // slopeLimit, and keep the probe only if it lands, so larger drops are left to the
            // plain result.
            if (!movementResult1.isGrounded && isGrounded_)
            {
                Vector3 middlePoint = origin + movementResult1.finalMovement;
                Vector3 gravity = new Vector3(0f, -slopeLimit, 0f);

                MovementResult gravityMomentResult = Move(middlePoint, halfSize, gravity);

                Vector3 movemnetResult = middlePoint + gravityMomentResult.finalMovement;

                if (gravityMomentResult.isGrounded)
                {
                    finalResultList = gravityMomentResult.collideHits;
                    finalResultVec = movemnetResult - origin;
                    finalResultFlags = gravityMomentResult.flags;
                    finalResultIsGrounded = gravityMomentResult.isGrounded;
                }
            }
        }

        return new MovementResult(
            finalResultVec,
            finalResultList,
            finalResultFlags,
            finalResultIsGrounded
            );
    }

    public MovementResult Move(Vector3 movement)
    {
        // Bounds give the world size, so the transform scale is included.
        Vector3 halfSize = cCollider_.bounds.size * 0.5f;
        Vector3 halfMovement = new Vector3(
            Mathf.Abs(movement.x),
            Mathf.Abs(movement.y),
            Mathf.Abs(movement.z)
            );

        float movementLength = Mathf.Max(halfMovement.x, halfMovement.y);
        movementLength = Mathf.Max(movementLength, halfMovement.z);

        // 0.5倍碰撞球身的大小 不使用最大轴向长度求步数 是为了不要出现在角落时偶尔再落里卡住的情况
        if (speedPerStep_ < 0f)
        {
            // Step length is the x-y half diagonal; with halfSize (0.5, 0.5) it is about 0.707. It
            // is computed once, so later size changes do not alter it.
            speedPerStep_ = Mathf.Sqrt(
                    halfSize.x * halfSize.x +
                    halfSize.y * halfSize.y
                );
        }

        // Example: a largest component of 1.5 with step 0.707 gives floor(2.12) + 1 = 3 trials;
        // the Max keeps at least one trial.
        int steps = Mathf.FloorToInt(movementLength / speedPerStep_) + 1;
        steps = Mathf.Max(1, steps);

        bool hasPrevRes = false;
        MovementResult previousResult = new MovementResult();

        for (int i = 1; i <= steps; i++)
        {
            // Trials are cumulative fractions of the whole movement, each from the unchanged
            // Position: with 3 trials, 1/3, 2/3 and then the full amount.
            Vector3 stepMovement = movement / steps * i;

            MovementResult currentResult = MoveStep(stepMovement);

            // Flag change, do not continue
            if (hasPrevRes && previousResult.flags != currentResult.flags)
            {
                break;
            }

            previousResult = currentResult;
            hasPrevRes = true;
        }

        // Position moves once, after the loop, by the kept trial; steps is at least 1, so
        // previousResult is always set.
        isGrounded_ = previousResult.isGrounded;

        Position += previousResult.finalMovement;
        return previousResult;
    }
}
