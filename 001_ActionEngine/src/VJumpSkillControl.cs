/*
 * Runs the vertical jump skill. On show, it locks the character, checks the cells up to
 * JUMP_DISTANCE above it for landing spots and marks each one with a green or red grid marker.
 * Touching a green cell hides the control and starts a flight: a vertical force function
 * registered with ActorPhysics applies fan force while isOperating_ is set, and tail fire and a
 * jetpack sound play. TryToStopJump ends the flight when the character starts a step, when the
 * phase ends, or when the teleport or jump skill is used.
 */
using System.Collections.Generic;
using ActionEngine;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public sealed class VJumpSkillControl : SkillControlBase, ICharacterStepEvent, IPhaseLifecycleEvent
{
    /// <summary>
    /// 최대 점프 높이
    /// </summary>
    private const int JUMP_DISTANCE = 3;


    [SerializeField]
    private TouchArea touchArea;


    private CanvasGroup canvasGroup_;


    /// <summary>
    /// Markers created by OnShow, kept so OnHide can return them to the pool.
    /// </summary>
    private List<JumpGrid> jumpGrids_ = new List<JumpGrid>();


    /// <summary>
    /// The character's cell when the control was shown. Jump targets and fly distance are measured
    /// from it.
    /// </summary>
    private IntCoord baseViewPos_;
    private bool[] jumpable_;
    /// <summary>
    /// Lock taken in OnShow and released in OnHide. It is separate from vjumpLockInst_, which
    /// covers the flight itself.
    /// </summary>
    private LockInstance lockInst_;

    /// <summary>
    /// 얼마나 떠서 가야 하는지, 캐릭터 진행 방향과는 무관하며 상대 좌표로만 동작한다.
    /// </summary>
    private int flyDistance_;


    /// <summary>
    /// 이륙 시작한 위치, 착륙 판단에 쓰인다.
    /// </summary>
    private float jumpStartPos_;


    /// <summary>
    /// 현재 조종중인 여부
    /// </summary>
    private bool isOperating_;


    private LockInstance vjumpLockInst_;


    void ICharacterStepEvent.OnCharacterStepStart()
    {
        TryToStopJump();
    }


    void ICharacterStepEvent.OnCharacterStepComplete() {
    }


    void IPhaseLifecycleEvent.OnPhaseEnd(bool success)
    {
        TryToStopJump();
    }


    void IPhaseLifecycleEvent.OnPhaseStart()
    {
        
    }


    protected override void OnInitialize()
    {
        canvasGroup_ = GetComponent<CanvasGroup>();

        GameContext.Listen<ICharacterStepEvent>(this);
        GameContext.Listen<IPhaseLifecycleEvent>(this);

        // Registered once for the life of the control and removed in OnDestroy. It returns zero
        // force whenever no jump is running.
        ActorPhysics.AddVerticalForceFunc(VerticalForceFunc);

        // SkillControls adds every control to its lookup before initializing any of them, so these
        // Find calls work whatever the child order. A missing control makes the dictionary lookup
        // throw.
        Controls.Find<TeleportSkillControl>().OnUsed += OtherSkills_OnUsed;
        Controls.Find<JumpSkillControl>().OnUsed += OtherSkills_OnUsed;

        gameObject.SetActive(false);
    }


    protected override void OnDestroy()
    {
        ActorPhysics.RemoveVerticalForceFunc(VerticalForceFunc);
    }


    protected override void OnShow()
    {
        gameObject.SetActive(true);
        TouchGrid.instance.Show();
        CharacterControlDisplay.Instance.Hide();

        var viewType = GameContext.ViewType;
        baseViewPos_ = GameContext.Character.ViewPosition;

        jumpable_ = ComputeJumpableArea(viewType,
            baseViewPos_.x, baseViewPos_.y, JUMP_DISTANCE);

        // With JUMP_DISTANCE 3, this places markers on the three cells straight above the
        // character, green where jumpable_ holds true.
        for (var i = 1; i <= JUMP_DISTANCE; ++i)
        {
            var jumpable = jumpable_[i - 1];
            var color = jumpable ? Color.green : Color.red;
            CreateJumpGrid(viewType, baseViewPos_ + new IntCoord(0, i, 0), color);
        }

        lockInst_ = GameContext.Character.MakeUnmovable();

        InGamePlayLogger.Instance.AddLog(new InGamePlayLog_Skill_VJumpShow());

        ListenToTouchArea(true);
    }


    protected override void OnHide()
    {
        lockInst_.Release();
        TouchGrid.instance.Hide();
        CharacterControlDisplay.Instance.Show();
        EraseJumpGrids();

        InGamePlayLogger.Instance.AddLog(new InGamePlayLog_Skill_VJumpHide());

        gameObject.SetActive(false);
        ListenToTouchArea(false);
    }


    protected override void OnCancelled()
    {
        Hide();
    }


    private void ListenToTouchArea(bool listen)
    {
        if (listen)
            touchArea.OnTouchDown += OnTouchDown;
        else
            touchArea.OnTouchDown -= OnTouchDown;
    }


    public void OnTouchDown(Vector2 position)
    {
        var viewType = GameContext.ViewType;
        var pointerWPos = GameContext.GameCamera.ScreenToWorldPoint(position);
        var worldPos = new IntCoord(pointerWPos);
        var viewPos = WorldPositionUtil.GetViewPos(worldPos, viewType);

        if (!IsJumpablePosition(viewPos))
        {
            UIParticle.PlayParticleOnScreen("TeleportError", viewType, viewPos);
            // An invalid touch still closes the control, but NotifyUsed is not called, so no item
            // is consumed.
            Hide();
            return;
        }

        // Hide runs before JumpTo, so the show lock is released before the flight lock is taken.
        Hide();
        JumpTo(viewPos);

        UIParticle.PlayParticleOnScreen("Teleport", viewType, viewPos);

        NotifyUsed();

        InGamePlayLogger.Instance.AddLog(new InGamePlayLog_Skill_VJumpTouchDown(position));
    }


    /// <summary>
    /// 현재 캐릭터의 위치를 기준으로 좌우에 빈 공간이 있으며,
    /// 그 공간에 지면과 이어진 지형이 있는지 확인
    /// </summary>
    private bool[] ComputeJumpableArea(ViewType viewType, int viewPos_x, int viewPos_y, int absDistance)
    {
        // Walks up from the character one cell at a time. A cell whose front yCollision block has
        // an active collider ends the scan, leaving that cell and all higher ones false. Cells
        // with no landing beside them stay false, but the scan goes on. Example: with the base at
        // y 10 and a ceiling at y 12, only index 0 can be true.
        var retval = new bool[absDistance];
        var map = GameContext.ActiveMap;

        var x = viewPos_x;
        var y = viewPos_y;

        for (var distance = 1; distance <= absDistance; ++distance)
        {
            ++y;

            var block = map.FindFrontSolidBlock(viewType, x, y, b => b.yCollision);
            if (block != null && block.colliderActive)
                break;

            if (!IsJumpable(map, viewType, x, y)) continue;

            retval[distance - 1] = true;
        }

        return retval;
    }


    /// <summary>
    /// 점프 가능한 지형지물이 있는지 확인
    /// </summary>
    private bool IsJumpable(Map map, ViewType viewType, int pos_x, int pos_y)
    {
        var leftBlock = map.FindFrontSolidBlock(viewType, pos_x - 1, pos_y, x => x.xCollision);
        var rightBlock = map.FindFrontSolidBlock(viewType, pos_x + 1, pos_y, x => x.xCollision);

        // A side counts as open when it has no xCollision block or its collider is inactive. That
        // side also needs ground within the 15 cells below it.
        var leftEmpty = leftBlock == null || !leftBlock.colliderActive;
        var rightEmpty = rightBlock == null || !rightBlock.colliderActive;

        if (leftEmpty && FindGround(map, viewType, pos_x - 1, pos_y)) return true;
        if (rightEmpty && FindGround(map, viewType, pos_x + 1, pos_y)) return true;
        return false;
    }


    private bool FindGround(Map map, ViewType viewType, int pos_x, int pos_y)
    {
        var limit = pos_y - 15;
        for (var y = pos_y - 1; y >= limit; --y)
        {
            var block = map.FindFrontSolidBlock(viewType, pos_x, y, x => x.yCollision);
            if (block != null && block.colliderActive)
                return true;
        }

        return false;
    }


    private void JumpTo(IntCoord viewPos)
    {
        var character = GameContext.Character;

        // Relative height of the target, 1 to JUMP_DISTANCE after IsJumpablePosition. The start
        // height is rounded to the nearest whole unit.
        var flyDistance = (viewPos - baseViewPos_).y;
        flyDistance_ = flyDistance;
        jumpStartPos_ = Mathf.Round(character.Position.y);
        isOperating_ = true;

        vjumpLockInst_ = character.MakeVJumping();

        character.PlayTailFire(Quaternion.Euler(90, 0, 0), new Vector2(0, -0.6f));

        sound_ = SoundPlayer.PlayAndGetSource("Jetpack", -1, 1, true);
    }


    /// <summary>
    /// 바로 전환되지 않는 다른 스킬이 완료되면 이쪽도 마무리되게끔 하기 위해 추가됨
    /// </summary>
    private void OtherSkills_OnUsed()
    {
        TryToStopJump();
    }


    private void TryToStopJump()
    {
        // Returns early when no flight is running, so repeated stop requests do nothing.
        if (!isOperating_)
            return;
        
        isOperating_ = false;

        if (vjumpLockInst_ != null) {
            vjumpLockInst_.Release();
            vjumpLockInst_ = null;
        }

        GameContext.Character.StopTailFire(0.25f);
        if (sound_ != null)
            sound_.Stop();
        sound_ = null;
    }


    private ISoundSource sound_;


    private float VerticalForceFunc(ActorMovement actor, float dt)
    {
        // With no flight running, the fan tag this control set is cleared and no force is added.
        if (!isOperating_)
        {
            actor.RemoveTag(this);
            return 0.0f;
        }

        var currentSignedDistance = actor.Position.y - jumpStartPos_;

        // While the actor counts as controllable for the current height and flyDistance_, it
        // carries the ON_TOP_OF_FAN tag owned by this control. Otherwise the tag is removed.
        if (ActorPhysics.CalculateIsActorControllableOnFan(actor, currentSignedDistance, flyDistance_))
        {
            if (!actor.HasTagger(this))
                actor.SetTag(this, "ON_TOP_OF_FAN");
        }
        else
            actor.RemoveTag(this);

        return ActorPhysics.CalculateFanForce(actor, dt, currentSignedDistance, flyDistance_);
    }
    


    /// <summary>
    /// 해당 좌표가 점프할 수 있는 후보지인지 검사
    /// </summary>
    private bool IsJumpablePosition(IntCoord viewPos)
    {
        var diff = viewPos - baseViewPos_;
        // Only cells straight above, 1 to JUMP_DISTANCE up, qualify. Example: a base at (4,10) and
        // a touch at (4,12) give diff.y 2 and read jumpable_[1].
        if (diff.x != 0 || diff.y <= 0) return false;
        if (diff.y > JUMP_DISTANCE) return false;

        return jumpable_[diff.y - 1];
    }


    /// <summary>
    /// 특정 위치에 점프 스킬 발동 가능 UI 배치
    /// </summary>
    private void CreateJumpGrid(ViewType viewType, IntCoord viewPosition, Color rgb)
    {
        var go = ObjectPool.Default.GetObjectForType("JumpGrid", false, true);
        var grid = go.GetComponent<JumpGrid>();

        viewPosition.z = -20;
        var worldPosition = WorldPositionUtil.GetWorldPos(viewPosition, viewType);
        var vec3 = worldPosition.ToVector3();
        grid.transform.position = vec3;
        grid.transform.rotation = ViewTypeUtil.GetQAngleFrom(viewType);

        grid.SetRGB(rgb);
        grid.Show(0.3f);

        jumpGrids_.Add(grid);
    }


    private void EraseJumpGrids()
    {
        
        for (var i = 0; i < jumpGrids_.Count; ++i)
        {
            var grid = jumpGrids_[i];
            var _go = grid.gameObject;
            // Each lambda captures its own grid object, so it pools the right one after that
            // grid's hide ends, even though the list is cleared at once.
            grid.Hide(() => ObjectPool.Default.PoolObject(_go));
        }

        jumpGrids_.Clear();
    }
}
