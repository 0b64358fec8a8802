/*
 * Plans grid moves in view coordinates. ComputeNextStep looks at the next column and picks climb
 * handling when that cell holds an active X-collision block, otherwise walk handling. Either way
 * the result ends as walk, climb, fall, die or blocked, and then gets a lift when it lands on a
 * fan platform. ComputeNextSteps chains single steps from each previous result. The class also
 * finds the object in the way of a view rotation and computes the depth fix that keeps an actor on
 * the block it stands on.
 */
using UnityEngine;

public static class ActorMovementUtility
{
    /// <summary>
    /// If no y-collision ground lies within this many cells below, the step is treated as DIE.
    /// </summary>
    private const int FALL_MAX_DEPTH = 40;
    
    public struct StepResult
    {
        public StepType stepType;
        public IntCoord viewPos;
        public int fallDistance;
        public int airHeight;
        public bool isGrounded;
        
        /// <summary>
        /// Net height change of a step; airHeight 3 with fallDistance 0 gives 3, and a 2-cell fall
        /// gives -2.
        /// </summary>
        public int VerticalDisplacement
        {
            get
            {
                return airHeight - fallDistance;
            }
        }
    }
    
    public enum StepType
    {
        UNDEFINED,
        WALK,
        CLIMB,
        FALL,
        DIE,
        BLOCKED
    }
    
    /// <summary>
    /// The block found by the forward cast counts only if it has front z collision.
    /// </summary>
    public static MapObject FindRotationObstacle(Map map, ViewType viewType, IntCoord worldPos)
    {
        var negCastResult = map.CastNegativeZCollision(viewType, worldPos);
        var posCastResult = map.CastPositiveZCollision(viewType, worldPos);
        MapObjectBlock block = null;
        var coord = WorldPositionUtil.GetViewPos(worldPos, viewType);

        if (posCastResult.collisionType == MapCollisionType.FOUND_COLLISION)
        {
            block = posCastResult.collider;
            if (!block.frontZCollision)
                block = null;
        }

        // Any result other than NO_COLLISION behind the actor overrides the front cast result with
        // the front solid block at the actor's cell.
        if (negCastResult.collisionType != MapCollisionType.NO_COLLISION)
        {
            block = map.FindFrontSolidBlock(viewType, coord.x, coord.y);
        }

        if (block == null)
            return null;

        return block.MapObject;
    }
    
    private static bool HasXCollision(MapObjectBlock block)
    {
        if ((block.GetCollisionType() & MapObjectBlock.CollisionType.X_COLLISION) != 0)
            return true;

        return false;
    }

    /// <summary>
    /// Takes a signed step count and stops before the first BLOCKED or DIE, so the result is the
    /// last reachable step. For step 3 with the second step blocked, it returns the first step's
    /// result; for step 0 it returns UNDEFINED at the start position.
    /// </summary>
    public static StepResult ComputeNextSteps(Map map, ViewType viewType, IntCoord viewPos, bool isGrounded, int step)
    {
        var p = viewPos;
        
        int direction = step > 0 ? 1 : -1;
        var result = new StepResult();
        result.stepType = StepType.UNDEFINED;
        result.viewPos = p;
        result.isGrounded = isGrounded;

        while (step != 0)
        {
            // Each step starts from the previous result's position and grounded flag.
            var r = ComputeNextStep(map, viewType, result.viewPos, result.isGrounded, direction);

            var type = r.stepType;

            if (type == StepType.BLOCKED)
                break;

            if (type == StepType.DIE)
                break;

            result = r;
            step -= direction;
        }

        return result;
    }

    public static StepResult ComputeNextStep(Map map, ViewType viewType, IntCoord viewPos, bool isGrounded, int direction)
    {
        var p = viewPos;
        // Moves exactly one column; any direction that is not positive moves to -1.
        p.x += direction > 0 ? 1 : -1;

        var stepResult = new StepResult();
        stepResult.stepType = StepType.UNDEFINED;
        stepResult.viewPos = p;
        stepResult.isGrounded = isGrounded;
        
        var climbBlock = map.FindFrontSolidBlock(viewType, p.x, p.y, HasXCollision);
        bool canClimb = climbBlock != null && climbBlock.colliderActive;
        
        if (!canClimb)
        {
            ComputeNextStep_Walk(ref stepResult, map, viewType);
        }
        else
        {
            ComputeNextStep_Climb(ref stepResult, map, viewType, viewPos);
        }

        ComputeNextStep_Fan(ref stepResult, map, viewType);

        return stepResult;
    }

    /// <summary>
    /// Scans downward from the cell below the target, skipping missing, inactive and
    /// non-y-collision blocks, and the first y-collision block sets the fall distance to its depth
    /// minus one. A block at depth 1 gives WALK, one at depth 4 gives FALL with the position
    /// lowered by 3, and none within FALL_MAX_DEPTH gives DIE.
    /// </summary>
    private static void ComputeNextStep_Walk(ref StepResult stepResult, Map map, ViewType viewType)
    {
        var p = stepResult.viewPos;
    
        int fallDistance = -1;
        
        for (int d = 1; d <= FALL_MAX_DEPTH; ++d)
        {
            var stepBlock = map.FindFrontSolidBlock(viewType, p.x, p.y - d);
            
            if (stepBlock == null || !stepBlock.colliderActive) // out of map(stepBlock == null) or hole(!stepBlock.colliderActive)
                continue;
            
            if (stepBlock.yCollision)
            {
                fallDistance = d - 1;
                break;
            }
        }

        if (fallDistance < 0)
        {
            stepResult.stepType = StepType.DIE;
            stepResult.isGrounded = false;
        }
        else if (fallDistance > 0)
        {
            stepResult.stepType = StepType.FALL;
            stepResult.isGrounded = true;
            stepResult.fallDistance = fallDistance;
            p.y -= fallDistance;
        }
        else
        {
            stepResult.stepType = StepType.WALK;
            stepResult.isGrounded = true;
        }

        stepResult.viewPos = p;
    }
    
    /// <summary>
    /// BLOCKED when the cell above the target is occupied, when the cell above the current position
    /// is occupied, or when the actor is airborne. Otherwise the actor climbs one cell. From (2,0),
    /// with a block at (3,0) and (3,1) and (2,1) empty while grounded, the result is CLIMB to
    /// (3,1).
    /// </summary>
    private static void ComputeNextStep_Climb(ref StepResult stepResult, Map map, ViewType viewType, IntCoord prevViewPos)
    {
        var p = stepResult.viewPos;
        bool isGround = stepResult.isGrounded;
        
        var climbBlock = map.FindFrontSolidBlock(viewType, p.x, p.y, HasXCollision);
        var plusYBlock = map.FindFrontSolidBlock(viewType, p.x, p.y + 1, HasXCollision);
        
        var ctx = map.FindFrontSolidBlock(viewType, prevViewPos.x, prevViewPos.y + 1, HasXCollision);

        bool canClimb = climbBlock != null && climbBlock.colliderActive;
        bool tooHigh = plusYBlock != null && plusYBlock.colliderActive;
        bool heightConflict = ctx != null && ctx.colliderActive;

        if (heightConflict && canClimb || tooHigh && canClimb || canClimb && !isGround)
        {
            stepResult.stepType = StepType.BLOCKED;
            return;
        }

        if (canClimb)
        {
            stepResult.stepType = StepType.CLIMB;
            stepResult.isGrounded = true;
            ++p.y;
        }
        else
        {
            stepResult.stepType = StepType.WALK;
            stepResult.isGrounded = true;
        }

        stepResult.viewPos = p;
    }
    
    /// <summary>
    /// When the block under the planned position belongs to a FanPlatform, the actor is lifted by
    /// the configured fly distance, or to just below the first y-collision block above it. With
    /// distance 5, p.y 2 and a hit block at world y 5, the lift is 5 - 2 - 1 = 2. The step type is
    /// kept; only the position, airHeight and grounded flag change.
    /// </summary>
    private static void ComputeNextStep_Fan(ref StepResult stepResult, Map map, ViewType viewType)
    {
        var p = stepResult.viewPos;
        
        var underPos = map.FindFrontSolidBlock(viewType, p.x, p.y - 1, (x) => x.colliderActive && x.yCollision);
        if (underPos == null)
            return;
        
        var mapItem = underPos.MapObject;
        bool isFanPlatform = mapItem is FanPlatform;
        if (!isFanPlatform)
            return;
        
        int maxHeight = GameConfig.Default.fanPlatformFlyDistance;
        var hitBlock = map.CastFrontSolidBlock(viewType, p.x, p.y, IntCoord.up, (x) => x.colliderActive && x.yCollision, maxHeight);
        
        if (hitBlock != null)
        {
            maxHeight = hitBlock.worldPosition.y - p.y - 1;
        }

        p.y += maxHeight;
            
        stepResult.viewPos = p;
        stepResult.airHeight = maxHeight;
        stepResult.isGrounded = false;
    }

    /// <summary>
    /// Blocks without y collision and blocks already at the actor's depth are left alone. Otherwise
    /// the block's depth is copied onto srcPos, a by-value copy, and returned through outPos.
    /// </summary>
    public static bool FindPullingPosition(Map map, ViewType viewType, IntCoord standingGroundWorldPos, Vector3 srcPos, ref Vector3 outPos)
    {
        var groundViewPos = WorldPositionUtil.GetViewPos(standingGroundWorldPos, viewType);
        MapObjectBlock standingBlock = map.FindFrontSolidBlock(viewType, groundViewPos.x, groundViewPos.y);

        if (standingBlock == null)
            return false;
        
        // 캐릭터가 서 있는 블럭이 identify 블럭이거나 view 블럭이면 조정하지 않는다.
        if ((standingBlock.GetCollisionType() & MapObjectBlock.CollisionType.Y_COLLISION) == 0)
        {
            return false;
        }

        // v1, v2는 캐릭터랑 서 있는 블럭의 원근법 상 거리
        var standingBlockWorldPos = standingBlock.nativePosition;
        float v1 = ViewTypeUtil.GetAbsDepthBy(viewType, srcPos);
        float v2 = ViewTypeUtil.GetAbsDepthBy(viewType, standingBlockWorldPos);

        // 서로 원근법 거리가 다르면 캐릭터의 거리를 블럭과 같도록 조정한다.
        if (v1 == v2)
            return false;

        ViewTypeUtil.SetDepthBy(viewType, ref srcPos, standingBlockWorldPos);
        outPos = srcPos;
        
        return true;
    }
}
