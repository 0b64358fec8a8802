/*
 * Plays a stored solution path back automatically instead of taking player input. OnInitialize
 * registers three action states, and OnGameStart locks player control and turns off challenges,
 * achievements and records. It then starts PlayLikeHint, which queues the path's actions and hands
 * the head of the queue to the first state that accepts it. Each state consumes one or more
 * actions and drives the click-hand sprite through SetClickHand and the MoveClickHand methods.
 * When the active checkpoint is reached, a completion popup offers replay or exit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using ActionEngine;


public sealed class HintModeRule : PlayModeRuleBase
{
    public enum ClickHandType
    {
        NONE,
        UP,
        DOWN,
    }

    [Header("ClickHand")]
    [SerializeField] private GameObject clickHandObj;
    [SerializeField] private SpriteRenderer clickHandRdr;
    [SerializeField] private Sprite clickHandUpSpr;
    [SerializeField] private Sprite clickHandDownSpr;
    /// <summary>
    /// Set only at the end of OnGameStart; OnUninitialize uses it to re-enable the achievement and
    /// record managers only if they were turned off.
    /// </summary>
    private bool gameStarted_ = false;
    HintStatus hintStatus_;
    /// <summary>
    /// Registration order matters: PlayLikeHint gives each action to the first state in this list
    /// whose CheckIfProcessable accepts it.
    /// </summary>
    private readonly List<HintActionStateBase> hintActionStates_ = new List<HintActionStateBase>();
    UnityEngine.Camera uiCam_;
    UnityEngine.Camera gameCam_;


    public HintModeRule()
    {

    }

    public override PlayMode GetModeEnum()
    {
        return PlayMode.HINT_MODE;
    }

    public override void OnInitialize()
    {
        hintStatus_ = Backpack.Locator.Resolve<HintStatus>();
        AddActionState(new HintMoveActionState());
        AddActionState(new HintRotateActionState());
        AddActionState(new HintPortalActionState());
        // Applies the normal-mode checkpoint colour and activation to the current map so the
        // playback can end on it.
        NormalModeRule.ActivateCheckpointByRules(ActiveMap);
        GameContext.PauseMenuHook += PauseMenuHook;
    }

    private void AddActionState(HintActionStateBase state)
    {
        state.Initialize(GameContext, this);
        hintActionStates_.Add(state);
    }

    public override void OnGameStart()
    {

        
        // The playback drives the character itself, so move and rotate input is taken away and the
        // on-screen controls are hidden.
        Character.MakeMoveAndRotateUncontrollable();
        CharacterControlDisplay.Instance.Hide(useTween: true);

        var limitStatus = StatusGroup.Instance.Find<LimitStatus>();
        // The limit display counts rotations during the playback.
        limitStatus.UseAsRotationCounter();
        StatusGroup.Instance.Activate<LimitStatus>(immediately: true);

        hintStatus_.Show();
        GameContext.ChallengeRuleManager.DisableChallenge();

        GameContext.DragController.ControlLock.Acquire();

        var mapObject = ActiveMap.Checkpoint as CheckpointFlatObject;
        // Reaching the checkpoint calls CheckpointHook, which decides whether to show the
        // completion popup.
        mapObject.CheckpointHook += CheckpointHook;

        InitClickHand();
        SetClickHand(ClickHandType.NONE);

        StartCoroutine(PlayLikeHint(GameContext.SceneParameters.hintCaseNo));

        GameContext.shouldRecordPlayTime = false;//不记录游玩时间
        AchievementManager.enabled = false;
        RecordManager.enabled = false;
        gameStarted_ = true;
    }
    /// <summary>
    /// Returns early when OnGameStart never ran, because in that case the managers were never
    /// disabled.
    /// </summary>
    public override void OnUninitialize()
    {
        if (gameStarted_ == false)
        {
            return;
        }
        AchievementManager.enabled = true;
        RecordManager.enabled = true;
    }

    private void PauseMenuHook()
    {
        // The middle button reloads the scene and cancel returns to the game from hint mode; OK
        // sets no handler.
        Popup<MessagePopup, MessagePopupProp>.Create().SetMessage(Locale.Text("game.hint_menu_msg")).WithMiddleButton().WithCancelButton()
            .SetOk(Locale.Text("game.hint_menu_resume_btn")).SetMiddle(Locale.Text("game.hint_menu_replay_btn")).SetCancel(Locale.Text("game.hint_menu_exit_btn"))
            .SetOnMiddle(() => { SceneLoader.Reload(null); return false; })
            .SetOnCancel(() => { GameContext.ReturnToGameFromHint(); return false; })
            .Open();
    }

    private void CheckpointHook()
    {
        var checkpoint = ActiveMap.Checkpoint as CheckpointFlatObject;

        // A touch on a checkpoint that is not yet activated shows nothing.
        if (checkpoint.Activated == false)
        {
            return;
        }

        // The popup opens 0.8 seconds after the touch.
        Co.Delay(() => ShowCompleted(), 0.8f);
    }

    private void ShowCompleted()
    {
        Popup<MessagePopup, MessagePopupProp>.Create().SetMessage(Locale.Text("game.hint_completed_msg")).WithCancelButton()
            .SetOk(Locale.Text("game.hint_completed_replay_btn")).SetCancel(Locale.Text("game.hint_completed_exit_btn"))
            .SetOnOk(() => { GameContext.Reload(); return false; })
            .SetOnCancel(() => { GameContext.ReturnToGameFromHint(); return false; })
            .Open();
    }

    /// <summary>
    /// With the default caseNo of -1 the path file's hint actions are played. A caseNo of 0 or more
    /// plays that case's best path and then checks that it reached the checkpoint.
    /// </summary>
    private IEnumerator PlayLikeHint(int caseNo = -1)
    {
        var mapPkg = ActiveMap.MapPackage;
        var pathFile = mapPkg.pathFile;
        // A map without a path file plays nothing.
        if (pathFile == null)
        {
            yield break;
        }

        yield return new WaitForSeconds(0.5f);

        // For example, hintCaseNo 2 plays SelectData(2).BestPathActions, and -1 plays HintActions.
        var hintActions = caseNo >= 0 ? pathFile.SelectData(caseNo).BestPathActions : pathFile.HintActions;
        var queue = new Queue<PathHintAction>();
        for (var i = 0; i < hintActions.Count; i++)
        {
            var action = hintActions[i];

            // STAY entries are dropped, so the queue holds only actions that a state acts on.
            if (action == PathHintAction.STAY)
            {
                continue;
            }

            queue.Enqueue(action);
        }

        while (queue.Count > 0)
        {
            // Before each action it waits until the character can step and update movement and the
            // letterbox is gone, then pauses 0.1 seconds.
            while (!Character.IsSteppable)
            {
                yield return null;
            }

            while (!Character.IsMovementUpdatable)
            {
                yield return null;
            }

            while (Letterbox.Instance.gameObject.activeSelf)
            {
                yield return null;
            }

            yield return new WaitForSeconds(0.1f);

            var topAction = queue.Peek();
            for (var i = 0; i < hintActionStates_.Count; i++)
            {
                var actionState = hintActionStates_[i];
                // The accepting state dequeues what it handles; for moves that can be a whole run
                // of equal actions.
                if (actionState.CheckIfProcessable(topAction, queue) == false)
                {
                    continue;
                }

                yield return StartCoroutine(actionState.ProcessQueue(queue));
                break;
            }
        }

        // Verification mode: one unscaled second after the last action the checkpoint must be
        // active. The result is shown as a toast, and a failure throws with the level title, phase
        // index and case number.
        if (caseNo != -1)
        {
            yield return Co.WaitForUnscaledSeconds(1.0f);
            var isOk = ActiveMap.Checkpoint.Activated;
            Toast.instance.Enqueue("Play Best",$"result is {isOk}");
            if (isOk == false)
            {
                var levelTitle = GameContext.GetLocalizedLevelTitle();
                var caseNo_ = GameContext.SceneParameters.hintCaseNo;
                throw new Exception($"Play Best not ended Error on level {levelTitle} phase {GameScene.instance.PhaseIndex} case {caseNo_}");
            }
        }
    }

    /// <summary>
    /// Parenting the hand to the UI camera makes the local positions set by MoveClickHandOnScreen
    /// relative to that camera. Turning off drag tracking leaves the trail drawn only by
    /// AddDragTrail calls here, and each trail point lasts 0.3 seconds.
    /// </summary>
    private void InitClickHand()
    {
        uiCam_ = GameContext.StaticUiCamera;
        gameCam_ = GameContext.GameCamera;

        var clickHandTr = clickHandObj.transform;
        clickHandTr.parent = uiCam_.transform;

        DragTrailController.Instance.trackingDragEvent = false;
        DragTrailController.Instance.DragTrail.lifeTime = 0.3f;
    }

    public void SetClickHand(ClickHandType type)
    {
        // NONE hides the hand; DOWN and NONE both set the down sprite, which is not seen while
        // hidden.
        clickHandObj.SetActive(type != ClickHandType.NONE);

        if (type == ClickHandType.UP)
        {
            clickHandRdr.sprite = clickHandUpSpr;
        }
        else
        {
            clickHandRdr.sprite = clickHandDownSpr;
        }
    }

    /// <summary>
    /// The vector becomes a local position under the UI camera, so x and y are camera-space units
    /// rather than pixels, and z = 10 places the hand in front of the camera.
    /// </summary>
    public void MoveClickHandOnScreen(Vector2 screenPosition, float duration = 0.0f)
    {
        var tr = clickHandObj.transform;

        var p = new Vector3(screenPosition.x, screenPosition.y, 10.0f);

        // A duration of zero or less jumps there at once and draws no trail.
        if (duration <= 0.0f)
        {
            tr.localPosition = p;
            return;
        }

        DragTrailController.Instance.StartDragTrail(true);

        // The move eases out quadratically. On every update a trail point is added at the hand
        // position shifted by (-0.25, +0.35) world units and converted to UI screen coordinates.
        AE.Play(tr.AELocalMove(p, duration).SetEasing(Easings.QuadOut)
            .SetOnUpdateValue(() =>
            {
                var handPos = tr.position;
                handPos.y += 0.35f;
                handPos.x -= 0.25f;

                var screenP = uiCam_.WorldToScreenPoint(handPos);
                DragTrailController.Instance.AddDragTrail(screenP, 25);
            }));
    }

    public void MoveClickHandOnWorld(Vector3 gameWorldPosition)
    {
        var tr = clickHandObj.transform;

        // The game camera maps the world point to the screen, and the UI camera maps that screen
        // point back to a world point, so the hand appears over the game object.
        var screenP = gameCam_.WorldToScreenPoint(gameWorldPosition);
        var worldP = uiCam_.ScreenToWorldPoint(screenP);
        tr.position = worldP;
    }
}
