/*
 * Runs the teleport skill. When shown, it hides the normal character controls, shows the touch
 * grid and subscribes to the touch area. While a finger is down, each newly touched cell gets a
 * success or error particle. On release over a valid cell, it plays a timed sequence that hides,
 * moves and reveals the character, reports the use through NotifyUsed and hides itself. A timeout
 * or the cancel button only hides it.
 */
using ActionEngine;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 이동 스킬의 컨트롤러
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public sealed class TeleportSkillControl : SkillControlBase
{
    [SerializeField]
    private TouchArea touchArea;


    [SerializeField]
    private EvledorButton cancelButton;


    /// <summary>
    /// HitArea가 가끔 MouseEnter, MouseExit 이벤트를 무시하고 OnPointerEnter만 호출함(-_-) 그래서 쓰는 방어코드.
    /// </summary>
    private IntCoord oldTouchedWorldPos_ = new IntCoord(-1000, -1000, -1000);


    [SerializeField]
    private EvledorAnchoredPositionFlip posFlip;


    private CanvasGroup canvasGroup_;


    protected override void OnInitialize()
    {
        canvasGroup_ = GetComponent<CanvasGroup>();
        cancelButton.SetClickHandler(OnCancelClick);

        posFlip.Hide(false);
        // The control starts inactive. OnShow reactivates it, and OnHide deactivates it once the
        // flip animation ends.
        gameObject.SetActive(false);
    }


    protected override void OnShow()
    {
        gameObject.SetActive(true);
        CharacterControlDisplay.Instance.Hide();
        TouchGrid.instance.Show();
        // Raycasts are blocked only while the control is shown. OnHide turns this off at once, so
        // input stops even while the hide animation still keeps the object active.
        canvasGroup_.blocksRaycasts = true;

        posFlip.Show();

        InGamePlayLogger.Instance.AddLog(new InGamePlayLog_Skill_TeleportShow());

        // The base class ignores repeated Show and Hide calls, so these handlers are added and
        // removed once per showing.
        ListenToTouchArea(true);
        FeedbackNoticeController.Instance.SetActive(false);
    }


    protected override void OnHide()
    {
        CharacterControlDisplay.Instance.Show();

        canvasGroup_.blocksRaycasts = false;
        posFlip.Hide(true, () => gameObject.SetActive(false));

        TouchGrid.instance.Hide();

        InGamePlayLogger.Instance.AddLog(new InGamePlayLog_Skill_TeleportHide());

        ListenToTouchArea(false);
        FeedbackNoticeController.Instance.SetActive(true);
    }


    protected override void OnCancelled()
    {
        Hide();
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


    /// <summary>
    /// A target is valid when it is not the character's own cell, when the frontmost
    /// non-semitransparent solid block there has no frontZCollision, and when a block with
    /// yCollision lies 1 to 14 cells below. Example: a target at (5,8) with such a block at (5,3)
    /// passes at y = 5.
    /// </summary>
    private bool IsMovablePosition(ViewType viewType, IntCoord viewPos)
    {
        var map = GameScene.instance.ActiveMap;
        var chr = GameScene.instance.Character;

        var chrPos = chr.ViewPosition;
        if (chrPos.x == viewPos.x && chrPos.y == viewPos.y) return false;

        var block = map.FindFrontSolidBlock(viewType, viewPos.x, viewPos.y,
            v => !v.isSemitransparent);
        if (block != null && block.frontZCollision) return false;

        var onGround = false;
        for (var y = 1; y < 15; ++y)
        {
            var solidBlock = map.FindFrontSolidBlock(viewType, viewPos.x, viewPos.y - y);
            if (solidBlock != null && solidBlock.yCollision) { onGround = true; break; }
        }
        if (!onGround) return false;

        return true;
    }


    private void OnCancelClick()
    {
        Hide();
    }


    private void ResetOldTouchedWorldPos()
    {
        oldTouchedWorldPos_ = new IntCoord(-1000, -1000, -1000);
    }


    private void OnGridTouch(Vector2 pointerPos)
    {
        var viewType = GameScene.instance.ViewType;
        var worldPos = new IntCoord(ViewCamera.instance.GetComponent<Camera>().ScreenToWorldPoint(pointerPos));

        // TouchArea raises OnTouchMove every frame while pressed, so this skips a cell already
        // handled and plays a particle only when the touched cell changes.
        if (oldTouchedWorldPos_ == worldPos) return;
        oldTouchedWorldPos_ = worldPos;

        var viewPos = WorldPositionUtil.GetViewPos(worldPos, viewType);

        var activeParticle = IsMovablePosition(viewType, viewPos);
        PlayParticle(viewType, viewPos, activeParticle);
    }



    // TouchArea 관련 이벤트 처리 부분
    public void OnTouchDown(Vector2 position)
    {
        OnGridTouch(position);
        InGamePlayLogger.Instance.AddLog(new InGamePlayLog_Skill_TeleportTouchDown(position));
    }


    public void OnTouchMove(Vector2 position)
    {
        OnGridTouch(position);
        InGamePlayLogger.Instance.AddLog(new InGamePlayLog_Skill_TeleportTouchMove(position));
    }


    public void OnTouchUp(Vector2 position)
    {
        // Cleared so the next press evaluates its first cell even if it is the last cell touched.
        ResetOldTouchedWorldPos();

        var viewType = GameContext.ViewType;
        var pointerPos = ViewCamera.instance.GetComponent<Camera>().ScreenToWorldPoint(position);
        var targetPosition = WorldPositionUtil.FromVectorPosition(pointerPos);
        var viewPos = WorldPositionUtil.GetViewPos(targetPosition, viewType);
        // An invalid release returns with the control still shown, so the player can try again or
        // cancel.
        if (!IsMovablePosition(viewType, viewPos)) return;

        var character = GameContext.Character;
        var map = GameContext.ActiveMap;

        // The character stays unmovable until the last step of the sequence releases this lock.
        var movementLock = character.MakeUnmovable();

        var movePos = (Vector3)targetPosition + new Vector3(0, -0.01f, 0);
        ViewTypeUtil.SetDepthBy(viewType, ref pointerPos, character.Position);
        ViewTypeUtil.SetDepthBy(viewType, ref movePos, character.Position);

        SoundPlayer.Play("Pow", -1, 1);
        Particles.MakeDust(character.Position, 7);
        character.Stop();
        character.EmitTransportStart();

        // Timeline after release: at 0.2 s the character is hidden and moved, at 0.3 s dust plays
        // at the new spot, at 0.5 s it is shown again, and at 0.55 s the lock is released,
        // movement advances and transport completes.
        AE.Play(
            AE.Sequence(
                AE.Delay(0.2f),
                AE.Script(() => {
                    character.SetViewVisibility(false);
                    character.MovePositionWithoutEvents(movePos);
                }),
                AE.Delay(0.1f),
                AE.Script(() => {
                    SoundPlayer.Play("Pow", -1, 1);
                    Particles.MakeDust(character.Position, 7);
                }),
                AE.Delay(0.2f),
                AE.Script(() => {
                    character.SetViewVisibility(true);
                }),
                AE.Delay(0.05f),
                AE.Script(() =>
                {
                    movementLock.Release();
                    character.AdvanceMovement(1);
                    character.EmitTransportComplete();
                })
            )
        );

        // Raised at once, not when the sequence ends. OnUsed listeners consume the teleport item
        // and stop a running vertical jump here.
        NotifyUsed();
        InGamePlayLogger.Instance.AddLog(new InGamePlayLog_Skill_TeleportTouchUp(position));

        Hide();
    }


    /// <summary>
    /// UI 화면에 파티클을 배치하는 함수.
    /// </summary>
    private void PlayParticle(ViewType viewType, IntCoord viewPos, bool activeParticle)
    {
        var particleName = activeParticle ? "Teleport" : "TeleportError";
        UIParticle.PlayParticleOnScreen(particleName, viewType, viewPos);
    }
}
