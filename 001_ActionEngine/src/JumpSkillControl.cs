/*
 * Runs the jump skill's touch-targeting mode. Showing it locks character movement and swaps the
 * control display for the touch grid. It then works out which of the three cells on each side are
 * landable, marks each with a green or red pooled grid and subscribes to the touch area. A touch
 * on a landable cell tweens the character there and hides the control when the tween completes,
 * while any other touch shows an error particle and hides at once. Hiding releases the lock,
 * restores vertical force and fades the grids back to the pool.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public sealed class JumpSkillControl : SkillControlBase
{
    /// <summary>
    /// The number of cells checked on each side, which is also the length of both jumpable arrays.
    /// </summary>
    private const int JUMP_DISTANCE = 3;
    
    [SerializeField] private TouchArea touchArea;

    private CanvasGroup canvasGroup_;

    private LockInstance lockInst_;
    private ISoundSource sound_;

    /// <summary>
    /// The view cell the character stood on when the control opened; touch targets and jump deltas
    /// are measured from it.
    /// </summary>
    private IntCoord baseViewPos_;
    private readonly List<JumpGrid> jumpGrids_ = new List<JumpGrid>();
    /// <summary>
    /// Index i says whether the cell i + 1 steps away in that direction is landable.
    /// </summary>
    private bool[] leftJumpable_;
    private bool[] rightJumpable_;

    protected override void OnInitialize()
    {
        canvasGroup_ = GetComponent<CanvasGroup>();

        gameObject.SetActive(false);
    }

    protected override void OnShow()
    {
        gameObject.SetActive(true);

        // The lock is held until OnHide releases it, so OnHide relies on OnShow having run.
        lockInst_ = GameContext.Character.MakeUnmovable();
        GameContext.Character.ActorMovement.useVerticalForce = false;
        TouchGrid.instance.Show(true);
        CharacterControlDisplay.Instance.Hide(true);

        var viewType = GameContext.ViewType;
        baseViewPos_ = GameContext.Character.ViewPosition;

        leftJumpable_ = ComputeJumpableArea(viewType, -1, baseViewPos_.x, baseViewPos_.y, JUMP_DISTANCE);
        rightJumpable_ = ComputeJumpableArea(viewType, 1, baseViewPos_.x, baseViewPos_.y, JUMP_DISTANCE);

        // For example, i = 2 draws grids two cells left and right, coloured from entry [1] of each
        // array.
        for (int i = 1; i <= JUMP_DISTANCE; ++i)
        {
            var lenabled = leftJumpable_[i - 1];
            var renabled = rightJumpable_[i - 1];

            var lrgb = lenabled ? Color.green : Color.red;
            var rrgb = renabled ? Color.green : Color.red;

            CreateJumpGrid(viewType, baseViewPos_ + new IntCoord(-i, 0, 0), lrgb);
            CreateJumpGrid(viewType, baseViewPos_ + new IntCoord(i, 0, 0), rrgb);
        }

        InGamePlayLogger.Instance.AddLog(new InGamePlayLog_Skill_JumpShow());

        ListenToTouchArea(true);
    }
    protected override void OnHide()
    {
        GameContext.Character.ActorMovement.useVerticalForce = true;

        lockInst_.Release();
        TouchGrid.instance.Hide(true);
        CharacterControlDisplay.Instance.Show(true);

        EraseJumpGrids();
        InGamePlayLogger.Instance.AddLog(new InGamePlayLog_Skill_JumpHide());

        this.gameObject.SetActive(false);

        ListenToTouchArea(false);
    }

    private void ListenToTouchArea(bool listen)
    {
        if (listen)
        {
            touchArea.OnTouchDown += OnTouchDown;
            touchArea.OnTouchMove += OnTouchMove;
            touchArea.OnTouchUp += OnTouchUp;
        }
        else
        {
            touchArea.OnTouchDown -= OnTouchDown;
            touchArea.OnTouchMove -= OnTouchMove;
            touchArea.OnTouchUp -= OnTouchUp;
        }
    }

    protected override void OnCancelled()
    {
        Hide();
    }

    public void OnTouchDown(Vector2 position)
    {
        var viewType = GameContext.ViewType;
        var worldPos = new IntCoord(GameContext.GameCamera.ScreenToWorldPoint(position));
        var viewPos = WorldPositionUtil.GetViewPos(worldPos, viewType);

        // Unsubscribing before anything else means only the first touch is acted on; later touches
        // during the jump tween are ignored.
        ListenToTouchArea(false);

        // A touch on the character's own cell, on another row or more than three cells away fails
        // here.
        if (!IsJumpablePosition(viewPos))
        {
            UIParticle.PlayParticleOnScreen("TeleportError", viewType, viewPos);
            Hide();
            return;
        }

        EraseJumpGrids();
        TouchGrid.instance.Hide(true);

        JumpTo(viewPos);

        UIParticle.PlayParticleOnScreen("Teleport", viewType, viewPos);
        InGamePlayLogger.Instance.AddLog(new InGamePlayLog_Skill_JumpTouchDown(position));
    }

    public void OnTouchMove(Vector2 position)
    {
        InGamePlayLogger.Instance.AddLog(new InGamePlayLog_Skill_JumpTouchMove(position));
    }

    public void OnTouchUp(Vector2 position)
    {
        InGamePlayLogger.Instance.AddLog(new InGamePlayLog_Skill_JumpTouchUp(position));
    }

    /// <summary>
    /// Walks outward one column at a time. A column stops the walk if it holds an active
    /// x-collision block, and it counts as landable only if a downward cast finds an active
    /// y-collision block. If column 2 has a wall, the result is [column 1's result, false, false].
    /// </summary>
    private bool[] ComputeJumpableArea(ViewType viewType, int direction, int viewPos_x, int viewPos_y, int absDistance)
    {
        var ret = new bool[absDistance];
        var map = GameContext.ActiveMap;
        int new_x = viewPos_x;

        for (int dist = 1; dist <= absDistance; dist++)
        {
            new_x += direction;

            // front right on the column.
            var solidX = map.FindFrontSolidBlock(viewType, new_x, viewPos_y, x => x.xCollision);
            if (solidX != null && solidX.colliderActive)
            {
                break;
            }

            // front down unit on the column.
            var solidY = map.CastFrontSolidBlock(viewType, new_x, viewPos_y, IntCoord.down, x => x.colliderActive && x.yCollision);

            // A gap only leaves this cell false; farther cells are still checked.
            if (solidY == null)
                continue;

            ret[dist - 1] = true;
        }

        return ret;
    }

    public void JumpTo(IntCoord viewPos)
    {
        // The signed column offset: -2 means two cells left.
        int delta = (viewPos - baseViewPos_).x;
        var chr = GameScene.instance.Character;
        var viewType = GameScene.instance.ViewType;
        var new_pos = chr.AlignedPosition;
        // Scaling the view's right vector turns the column offset into world movement for any view
        // type.
        new_pos += ViewTypeUtil.GetRight(viewType) * delta;

        // A zero delta counts as leftward.
        int direction = delta > 0 ? 1 : -1;

        chr.Stop();
        chr.FlipCharacterBy(direction);
        chr.EmitTransportStart();
        ClickFlag.Instance.ShowUp(viewType, new_pos);

        // The position tweens over 0.4 s and the flag hides at 0.3 s; on completion OnJumpComplete
        // stops the sound and hides the control.
        var seq = DOTween.Sequence();
        seq.Insert(0, DOTween.To(() => chr.Position, x => chr.Position = x, new_pos, 0.4f));
        seq.InsertCallback(0.3f, () => ClickFlag.Instance.Hide());
        seq.OnComplete(() => OnJumpComplete());
        seq.Play();

        chr.SetAnimState<CharacterItemJumpAnimState>(null, false);

        // The flame rotations mirror each other for the two directions.
        Quaternion fireDir = direction > 0 ? Quaternion.Euler(15, -90, -90) : Quaternion.Euler(15, 90, 90);

        chr.PlayTailFire(fireDir, new Vector2(0.4f,-0.3f));
        chr.StopTailFire(0.5f);

        // The source is kept so OnJumpComplete can stop it.
        sound_ = SoundPlayer.PlayAndGetSource("Jetpack", -1, 1.0f, true);

        // This is reached only after a valid touch, so a rejected touch reports no use.
        NotifyUsed();
    }

    private void OnJumpComplete()
    {
        var chr = GameContext.Character;
        chr.AdvanceMovement(1);
        chr.EmitTransportComplete();

        if(sound_ != null) {
            sound_.Stop();
        }
        sound_ = null;
        Hide();
    }
    private bool IsJumpablePosition(IntCoord viewPos)
    {
        var offset = viewPos - baseViewPos_;

        if(offset.y != 0 || offset.x == 0)
            return false;

        var dx = Mathf.Abs(offset.x);

        if(dx > JUMP_DISTANCE)
            return false;

        // For example, offset.x = -3 gives dx = 3 and reads leftJumpable_[2].
        if(offset.x > 0)
        {
            return rightJumpable_[dx - 1];
        }

        return leftJumpable_[dx - 1];
    }
    private void CreateJumpGrid(ViewType viewType, IntCoord viewPosition, Color rgb)
    {
        var go = ObjectPool.Default.GetObjectForType("JumpGrid");
        var jumpGrid = go.GetComponent<JumpGrid>();

        // Every grid is placed at view depth -20, whatever the character's z.
        viewPosition.z = -20;
        var worldPos = WorldPositionUtil.GetWorldPos(viewPosition, viewType).ToVector3();

        jumpGrid.transform.position = worldPos;
        jumpGrid.transform.rotation = ViewTypeUtil.GetQAngleFrom(viewType);
        jumpGrid.SetRGB(rgb);
        jumpGrid.Show(0.3f);


        jumpGrids_.Add(jumpGrid);
    }
    /// <summary>
    /// Each grid returns to the pool only when its fade-out completes. The list is cleared at once,
    /// and _go is captured per iteration, so each callback pools its own object.
    /// </summary>
    private void EraseJumpGrids()
    {
        for (int i = 0; i < jumpGrids_.Count; ++i)
        {
            var jumpGrid = jumpGrids_[i];
            var _go = jumpGrid.gameObject;

            jumpGrid.Hide(() =>
            {
                ObjectPool.Default.PoolObject(_go);
            });
        }

        jumpGrids_.Clear();
    }
}
