/*
 * Shows the end-of-level result popup. OnOpen fills the texts, buttons, sprites, mascot, tag
 * labels and leaderboard from the Prop. It then starts a coroutine that loads the result numbers
 * into several ActionEngine script runners and plays one combined result action. PlayDirection
 * plays that action into the shared actionInstance_, and OnDismiss kills it, so closing the popup
 * stops a running result animation. Bonus cubes are taken off the cube bar's shown count when the
 * popup opens, and they are logged according to the tag type.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public sealed class GameResultPopup : Popup<GameResultPopup, GameResultPopupProp>
{
    /// <summary>
    /// The kind of popup.
    /// </summary>
    public enum Kind
    {
        DEFAULT,
        CUBE_LEVEL,
        SPECIAL_LEVEL,
    }

    public enum TagType
    {
        NONE,
        FIRST_CLEAR,
        CUBE_LEVEL,
    }

    /// <summary>
    /// Last mascot instance created. Its name is set to the mascot id, so CreateMascot can tell
    /// whether the next open needs a new one.
    /// </summary>
    private GameObject cachedMascot_;

    /// <summary>
    /// Base panel's local x as captured in OnAwake. ShowLeaderboard restores it when the
    /// leaderboard is visible and moves the panel to 0 otherwise.
    /// </summary>
    private float basePanelX_;

    [SerializeField]
    private EvledorButton retryButton;

    [SerializeField]
    private EvledorButton goNextButton;

    [SerializeField]
    private EvledorButton shareButton;

    [SerializeField]
    private EvledorButton cancelButton;

    [SerializeField]
    private Transform[] stars;

    [SerializeField]
    private GameObject trophyPanel;

    [SerializeField]
    private Transform[] trophies;

    [SerializeField]
    private Text titleText;

    [SerializeField]
    private Text scoreText;

    [SerializeField]
    private Text scoreTextForAction;

    [SerializeField]
    private Text bestScoreText;

    [SerializeField]
    private GameObject basePanel;

    [SerializeField]
    private Leaderboard leaderboard;

    [SerializeField]
    private Transform cubeParent;

    [SerializeField]
    private Transform mascotParent;

    [SerializeField]
    private Image titleBar;

    [SerializeField]
    private Image scoreBox;

    [SerializeField]
    private Image bottomBox;

    [Header("Actions")]
    [SerializeField]
    private ActionEngine.AEScriptRunner gameResultAEX;
    [SerializeField]
    private ActionEngine.AEScriptRunner scoreAEX;
    [SerializeField]
    private ActionEngine.AEScriptRunner bestScoreAEX;
    [SerializeField]
    private ActionEngine.AEScriptRunner trophyAEX;
    [SerializeField]
    private ActionEngine.AEScriptRunner starAEX;

    [Header("Tag Labels")]
    [SerializeField]
    private GameObject firstClearLabel;
    [SerializeField]
    private GameObject cubeLevelLabel;

    [Header("Resources")]
    [SerializeField]
    private Sprite defaultTitleSpr;
    [SerializeField]
    private Sprite defaultBoxSpr;
    [SerializeField]
    private Sprite defaultScoreBoxSpr;
    [SerializeField]
    private Sprite cubeTitleSpr;
    [SerializeField]
    private Sprite cubeBoxSpr;
    [SerializeField]
    private Sprite specialTitleSpr;
    [SerializeField]
    private Sprite specialBoxSpr;
    [SerializeField]
    private Sprite specialScoreBoxSpr;

    /// <summary>
    /// Handle that the result action plays into. OnDismiss kills it to stop an animation still in
    /// progress.
    /// </summary>
    private readonly ActionEngine.ActionInstance actionInstance_ = new ActionEngine.ActionInstance();

    /// <summary>
    /// Cube and special levels map to their own kinds. Every other LevelKind falls back to DEFAULT.
    /// </summary>
    public static Kind GetKind(LevelKind levelKind)
    {
        switch (levelKind) {
        case LevelKind.CUBE_LEVEL:
            return Kind.CUBE_LEVEL;
        case LevelKind.SPECIAL_LEVEL:
            return Kind.SPECIAL_LEVEL;
        default:
            return Kind.DEFAULT;
        }
    }

    public override bool IsDismissable() { return false; }

    public override string[] GetActiveBarOptions()
    {
        // With dismiss disabled, no bar options are returned (null). Otherwise the heart and cube
        // bars are requested.
        if (Prop.DisableDismiss) {
            return null;
        }
        return new string[] { "heart_bar_option_default", "cube_bar_option_default" };
    }

    protected override void OnAwake()
    {
        // All stars start hidden. PlayDirection passes the real star count to starAEX.
        for (int i = 0; i < stars.Length; ++i) {
            stars[i].gameObject.SetActive(false);
        }

        // Score text starts at 0. The actual score reaches scoreAEX in PlayDirection.
        scoreText.text = 0.ToString();

        basePanelX_ = basePanel.transform.localPosition.x;
    }

    protected override void OnOpen()
    {
        titleText.text = Prop.Title;
        // The old best score is shown first. The new best goes to bestScoreAEX and the old one to
        // "$old_best_score".
        bestScoreText.text = Prop.ResultData.oldBestScore.ToString();

        UpdateButtonHandlers();

        if (Prop.BonusCubes > 0 &&
            CubeBarController.instance != null) {
            // Lowers the cube bar's shown count by the bonus, so a bonus of 3 shows 3 fewer cubes.
            // The bar is skipped if it does not exist.
            CubeBarController.instance.FakeUpdateCount(-Prop.BonusCubes);
        }

        // Next and share work only after a clear. Retry works only when a retry callback was
        // supplied.
        goNextButton.SetInteractable(Prop.IsCleared);
        shareButton.SetInteractable(Prop.IsCleared);
        retryButton.SetInteractable(Prop.OnRetryClick != null);

        // The cancel button is hidden in the same case where GetActiveBarOptions returns null.
        cancelButton.gameObject.SetActive(!Prop.DisableDismiss);
        trophyPanel.SetActive(Prop.TrophyPanelVisible);

        UpdateSprites();

        // The mascot may be reused from the cache. Its animator is set up on every open, with
        // CLEAR or FAIL depending on the outcome.
        var mascot = CreateMascot(Prop.MascotId);
        if (mascot != null) {
            var animType = Prop.IsCleared ? PopupMascotUtility.MascotAnimationType.CLEAR
                                          : PopupMascotUtility.MascotAnimationType.FAIL;
            PopupMascotUtility.SetupMascotAnimator(Prop.MascotId, mascot, animType);
        }
        UpdateTagLabel();
        ShowLeaderboard();
        // Runs as a coroutine so it can wait on a friend-beaten popup before the result action
        // plays.
        StartCoroutine(PlayDirection());

        // The bonus is logged only for FIRST_CLEAR or CUBE_LEVEL tags. A bonus with tag NONE is
        // not logged.
        if (Prop.BonusCubes > 0) {
            if (Prop.TagType == TagType.FIRST_CLEAR) {
                LogMediator.LogEvent("item", "first_clear_bonus_cube", Prop.BonusCubes);
            }
            else if (Prop.TagType == TagType.CUBE_LEVEL) {
                LogMediator.LogEvent("item", "cube_level_bonus_cube", Prop.BonusCubes);
            }
        }
    }

    /// <summary>
    /// CUBE_LEVEL uses the default score box sprite because there is no cube-specific one. DEFAULT
    /// and any other kind use all default sprites.
    /// </summary>
    private void UpdateSprites()
    {
        // switch box
        switch (Prop.Kind) {
        case Kind.CUBE_LEVEL:
            titleBar.sprite = cubeTitleSpr;
            bottomBox.sprite = cubeBoxSpr;
            scoreBox.sprite = defaultScoreBoxSpr;
            break;
        case Kind.SPECIAL_LEVEL:
            titleBar.sprite = specialTitleSpr;
            bottomBox.sprite = specialBoxSpr;
            scoreBox.sprite = specialScoreBoxSpr;
            break;
        default:
            titleBar.sprite = defaultTitleSpr;
            bottomBox.sprite = defaultBoxSpr;
            scoreBox.sprite = defaultScoreBoxSpr;
            break;
        }
    }

    private void UpdateTagLabel()
    {
        // At most one label is shown, and NONE hides both.
        firstClearLabel.SetActive(Prop.TagType == TagType.FIRST_CLEAR);
        cubeLevelLabel.SetActive(Prop.TagType == TagType.CUBE_LEVEL);
    }

    private void ShowLeaderboard()
    {
        // Hidden leaderboard: the panel goes to local x 0. Visible: the panel returns to the x
        // captured in OnAwake and the board is refreshed for this level.
        if (!Prop.LeaderboardVisible) {
            leaderboard.gameObject.SetActive(false);
            basePanel.transform.SetLocalX(0);
        }
        else {
            leaderboard.gameObject.SetActive(true);
            basePanel.transform.SetLocalX(basePanelX_);
            leaderboard.UpdateLeaderboard(Prop.LevelId);
        }
    }

    protected override void OnDismiss()
    {
        if (actionInstance_ != null) {
            actionInstance_.Kill();
        }
        if (TopCanvas.instance != null) {
            TopCanvas.instance.KillCollectingCubes(true);
        }
    }

    private IEnumerator PlayDirection()
    {
        var resultData = Prop.ResultData;

        // Each runner's named data is set before the combined result action is created. Trophy
        // counts are cast to int.
        scoreAEX.FindData("$score").SetInt(resultData.overallScore);
        bestScoreAEX.FindData("$score").SetInt(resultData.bestScore);
        trophyAEX.FindData("$old_value").SetInt((int)resultData.oldTrophies);
        trophyAEX.FindData("$new_value").SetInt((int)resultData.GetAllTrophies());
        starAEX.FindData("$stars").SetInt(resultData.stars);

        // "$is_best_score" is true only for a strict improvement. For example, 1200 against an old
        // 1000 gives true, and an equal score gives false.
        var resultAction = gameResultAEX.Create(new Dictionary<string, object>
        {
            { "$is_best_score", resultData.bestScore > resultData.oldBestScore },
            { "$play_tag_label", Prop.TagType != TagType.NONE },
            { "$bonus_cube", Prop.BonusCubes },
            { "$old_best_score", resultData.oldBestScore },
            { "$stars", resultData.stars },
        });

        // With a friend-beaten prop, the coroutine waits half a second and then yields on that
        // popup's OpenAndWait, so the result action starts only afterwards.
        if (Prop.FriendBeatenPopupProp != null) {
            yield return new WaitForSeconds(0.5f);
            yield return Prop.FriendBeatenPopupProp.OpenAndWait();
        }

        // Played into actionInstance_, which OnDismiss kills.
        ActionEngine.AE.PlayUnscaled(resultAction, actionInstance_);
    }

    /// <summary>
    /// Reads only the first two elements, so the array needs at least two. For example, {true,
    /// false} gives (1, 0).
    /// </summary>
    private static UnityEngine.Vector2 BoolArrayToVector2(bool[] arr)
    {
        return new UnityEngine.Vector2(
            arr[0] ? 1 : 0,
            arr[1] ? 1 : 0
        );
    }

    private GameObject CreateMascot(string mascotId)
    {
        // A new mascot is built when none is cached or the cached name differs. Opening twice with
        // the same id reuses the instance.
        if (cachedMascot_ == null || cachedMascot_.name != mascotId) {
            cachedMascot_ = PopupMascotUtility.ReplaceMascot(mascotParent, mascotId);
            cachedMascot_.name = mascotId;
        }
        return cachedMascot_;
    }

    private void UpdateButtonHandlers()
    {
        // Handlers are assigned as given, even when null. Retry's interactable state is tied to
        // its callback being non-null.
        retryButton.SetClickHandler(Prop.OnRetryClick);
        goNextButton.SetClickHandler(Prop.OnGoNextClick);
        shareButton.SetClickHandler(Prop.OnShareClick);
        cancelButton.SetClickHandler(Prop.OnCancelClick);
    }
}
