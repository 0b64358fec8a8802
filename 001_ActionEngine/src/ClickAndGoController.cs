/*
 * Turns a tap on the game view into a horizontal move of the character in the current view.
 * OnClick converts the tap to a view position and asks ComputeClickRange which cell the character
 * would really reach by stepping toward it. It then either rejects the tap with an error particle
 * and notice, or shows a click flag and movement guide and starts travel. Update hides the flag
 * once the character reaches the flag's column, and the TravelTo callbacks or a rotation start
 * clear the flag and guides.
 */
using UnityEngine;

[RequireComponent(typeof(TouchControlRecognizer))]
public sealed class ClickAndGoController
    : MonoBehaviour, IClickEvent, IRotationControlEvent
{
    public static ClickAndGoController Instance { get; private set; }
    /// <summary>
    /// While a lock taken through MakeDisable keeps this locked, OnClick returns before consuming
    /// the tap, so the event stays unused.
    /// </summary>
    readonly StackableLock disableLock_ = new StackableLock();
    readonly MovementGuide movementGuide_ = new MovementGuide();

    void Awake()
    {
        Instance = this;
        var r = GetComponent<TouchControlRecognizer>();
        r.Register<IClickEvent>(this);
    }

    void Start()
    {
        GameScene.instance.Listen<IRotationControlEvent>(this);
    }

    public LockInstance MakeDisable()
    {
        return disableLock_.Acquire();
    }

    public void OnClick(TouchEventData eventData)
    {
        if (disableLock_.IsLocked) return;

        // From here on the tap is consumed, even when a later check rejects it.
        eventData.Use();

        var character = GameScene.instance.Character;
        var map = GameScene.instance.ActiveMap;
        var viewType = GameScene.instance.ViewType;
        if (GameScene.instance.IsRotating || !enabled) return;
        if (character.IsMoveControlLocked) return;
        if (character.IsTravelBlocked)
        {
            character.ShowWhyCharacterCantMove();
            return;
        }

        var position = ViewCamera.instance.Camera.ScreenToWorldPoint(eventData.screenPosition);
        var worldPos = WorldPositionUtil.FromVectorPosition(position);
        var viewPos = WorldPositionUtil.GetViewPos(worldPos, viewType);
        // A tap during travel only stops the character; the tapped cell is not taken as a new
        // target.
        if (character.IsTravelling)
        {
            character.StopTravellingOnly();
            PlayParticle(viewType, viewPos, true);
            return;
        }
        // Only the horizontal view offset drives the move: step 3 means three cells toward +x, and
        // -2 means two cells toward -x.
        var step = viewPos.x - character.ViewPosition.x;
        var flagInfo = ComputeClickRange(map, viewType,
            character.ViewPosition, character.IsActorGrounded, step);
        var isInClickArea = flagInfo.IsInClickableRange(viewPos);
        movementGuide_.RemoveAllGuidesNow();

        if (!isInClickArea)
        {
            PlayParticle(viewType, viewPos, false);
            FeedbackNoticeController.Instance.Show(Locale.Text("game.no_way_to_go"));
            return;
        }
        if (step == 0)
        {
            PlayParticle(viewType, viewPos, true);
            return;
        }
        // The flag goes where the character lands after stepping, which can be below the tapped
        // cell; Update compares the character against this stored value.
        flagViewPos_ = flagInfo.flagPosition;

        var worldPosToShowClickFlag = WorldPositionUtil.GetWorldPos(flagViewPos_, viewType);
        ShowClickFlag(viewType, worldPosToShowClickFlag.ToVector3());
        movementGuide_.ShowGuide(
            map, viewType, character.ViewPosition, viewPos,
            character.IsActorGrounded, step, isOutMove: !isInClickArea);
        PlayParticle(viewType, viewPos, true);
        character.TravelTo(flagViewPos_, RemoveFlagAndGuides, RemoveFlagAndGuides);
    }

    void RemoveFlagAndGuides()
    {
        // If Update has already hidden the flag, this returns before the guides are removed.
        if (!flagVisible_) return;
        HideClickFlag();
        movementGuide_.RemoveAllGuidesNow();
    }

    #region Rotation Control Event Handler
    /// <summary>
    /// Starting a rotation clears the guides, which were built for the current view type; the other
    /// rotation callbacks do nothing.
    /// </summary>
    public void OnRotationControlBegin(Vector3 angle)
    {
        movementGuide_.RemoveAllGuidesNow();
    }
    public void OnRotationControlUpdate(Vector3 angle, MapObject obstacle) { }
    public void OnRotationControlFinishStarted(Vector3 angle) { }
    public void OnRotationControlObstacleFound(Vector3 angle, MapObject obstacle) { }
    public void OnRotationControlFinished(Vector3 angle) { }
    public void OnRotationControlRestarted() { }
    #endregion

    public static void PlayParticle(ViewType viewType, IntCoord viewPos, bool isActive)
    {
        var particleType = isActive ? "Teleport" : "TeleportError";
        UIParticle.PlayParticleOnScreen(particleType, viewType, viewPos);
    }

    IntCoord flagViewPos_;
    bool flagVisible_;

    void ShowClickFlag(ViewType viewType, Vector3 pos)
    {
        ClickFlag.Instance.ShowUp(viewType, pos);
        // Resetting the throttle timestamp makes Update wait at least 0.1 s after the flag appears
        // before it checks for arrival.
        lastProcessedTime_ = Time.time;
        flagVisible_ = true;
    }

    void HideClickFlag()
    {
        ClickFlag.Instance.Hide();
        flagVisible_ = false;
    }

    float lastProcessedTime_;

    void Update()
    {
        var timeDelta = Time.time - lastProcessedTime_;
        // to prevent too much computations
        if (timeDelta <= 0.1f) return;

        // The timestamp advances before the visibility check, so the throttle holds whether or not
        // a flag is shown.
        lastProcessedTime_ = Time.time;
        if (!flagVisible_) return;

        var viewType = GameScene.instance.ViewType;
        var characterPos = GameScene.instance.Character.WorldPosition;
        var characterViewPos = WorldPositionUtil.GetViewPos(characterPos, viewType);
        // Only x is compared, so the flag hides as soon as the character is in the flag's column,
        // whatever its y.
        if (characterViewPos.x != flagViewPos_.x) return;
        HideClickFlag();
    }

    public struct ClickRange
    {
        public IntCoord flagPosition;
        public IntCoord topViewPos;
        public IntCoord bottomViewPos;

        /// <summary>
        /// Inclusive column check: with topViewPos (4, 7) and bottomViewPos (4, 3), taps at x 4
        /// with y from 3 to 7 pass, and any other x fails.
        /// </summary>
        public bool IsInClickableRange(IntCoord viewPos)
        {
            if (topViewPos.x != viewPos.x) return false;
            if (topViewPos.y < viewPos.y) return false;
            if (bottomViewPos.y > viewPos.y) return false;

            return true;
        }
    }

    /// <summary>
    /// Simulates the move one cell at a time and stops before the first BLOCKED or DIE step, so the
    /// range lies at the last reachable cell. For step 3 blocked on the second cell, the range is
    /// in column start+1 and a tap at start+3 is rejected. With step 0 the loop never runs and the
    /// range is built around the start position with a default StepResult.
    /// </summary>
    public static ClickRange ComputeClickRange(Map map,
        ViewType viewType, IntCoord startViewPos, bool isGrounded, int step)
    {
        var currentViewPos = startViewPos;
        var currentActorIsGrounded = isGrounded;
        var stepSign = step > 0 ? 1 : -1;
        var stepResult = new ActorMovementUtility.StepResult();

        for (int i = step; i != 0; i -= stepSign)
        {
            var oneStepResult = ActorMovementUtility.ComputeNextStep(
                map, viewType, currentViewPos, currentActorIsGrounded, stepSign);
            var oneStepType = oneStepResult.stepType;
            if (oneStepType == ActorMovementUtility.StepType.BLOCKED
                || oneStepType == ActorMovementUtility.StepType.DIE)
            {
                break;
            }

            stepResult = oneStepResult;
            currentViewPos = stepResult.viewPos;
            currentActorIsGrounded = stepResult.isGrounded;

            // Takes the depth (view z) of the supporting block just below the new cell, so later
            // steps and the flag follow the ground's depth in this view.
            var mb = map.FindFrontSolidBlock
                (viewType, currentViewPos.x, currentViewPos.y - 1, x => x.colliderActive && x.yCollision);
            if (mb != null)
            {
                var viewPos = WorldPositionUtil.GetViewPos(mb.worldPosition, viewType);
                currentViewPos.z = viewPos.z;
            }
        }

        // lookUpTopViewPos could have lesser y value than currentViewPos
        // (looking up a block for an entering character)
        var flagPosition = currentViewPos;
        var lookUpTopViewPos = currentViewPos; // to store maximum position to step further
        var lookDownBottomViewPos = currentViewPos; // to store minimun position for character to not fall
        // Example: reaching y 6 with airHeight 2 puts the flag at y 4 and bottomViewPos at y 3; a
        // VerticalDisplacement of -1 raises topViewPos to y 7, while a positive value leaves it at
        // 6.
        flagPosition.y -= stepResult.airHeight;
        lookUpTopViewPos.y = currentViewPos.y + Mathf.Max(0, -stepResult.VerticalDisplacement);
        lookDownBottomViewPos.y = flagPosition.y - 1;

        return new ClickRange()
        {
            flagPosition = flagPosition,
            topViewPos = lookUpTopViewPos,
            bottomViewPos = lookDownBottomViewPos
        };
    }
}
