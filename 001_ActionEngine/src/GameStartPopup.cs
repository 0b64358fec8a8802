/*
 * Start-of-level popup plus its Prop, which carries the LevelId. OnAwake resolves world data and
 * player services once and wires the buttons. OnOpen works out the level kind, then fills stars,
 * texts, trophies, the difficulty panel, sprites, mascot and leaderboard. The hard-mode choice
 * lives in the active state of difficultyHardLayer. Toggling flips that state and saves it to the
 * flag service, and OnStartClick reads it back when building the StartLevelOptions flags after a
 * heart check.
 */
using UnityEngine;
using UnityEngine.UI;
using Puppy.WorldData;

/// <summary>
/// SetLevelId returns the prop itself, so calls can be chained.
/// </summary>
public sealed class GameStartPopupProp : PopupProp<GameStartPopupProp>
{
    public LevelId LevelId { get; private set; }

    public GameStartPopupProp SetLevelId(LevelId levelId)
    {
        LevelId = levelId;
        return this;
    }
}

public sealed class GameStartPopup : Popup<GameStartPopup, GameStartPopupProp>
{
    public enum Kind
    {
        DEFAULT,
        CUBE_LEVEL,
        SPECIAL_LEVEL
    }

    [System.Serializable]
    public sealed class SpriteResource
    {
        public Sprite titleSpr;
        public Sprite boxSpr;
        public Sprite missionBoxSpr;
        public Sprite difficultyBoxSpr;
    }

    [SerializeField]
    private Text titleText;

    [SerializeField]
    private Text missionText;

    [SerializeField]
    private Text bestScoreText;

    [SerializeField]
    private EvledorButton startButton;

    [SerializeField]
    private GameObject[] stars;

    [SerializeField]
    private GameObject scoreStandWithTrophy;

    [SerializeField]
    private GameObject scoreStand;

    [SerializeField]
    private GameObject[] trophies;

    [SerializeField]
    private GameObject basePanel;

    [SerializeField]
    private Leaderboard leaderboard;

    [SerializeField]
    private SpinnerAction spinnerAction;

    [SerializeField]
    private Transform mascotParent;

    [SerializeField]
    private GameObject cubeGroup;

    [SerializeField]
    private Image titleBar;

    [SerializeField]
    private Image bottomBox;

    [SerializeField]
    private Image missionBox;

    [SerializeField]
    private Image difficultyBox;

    [SerializeField]
    private GameObject difficultyPanel;

    [Header("Difficulty Toggle")]
    [SerializeField]
    private EvledorButton difficultyNormalBtn;

    [SerializeField]
    private EvledorButton difficultyHardBtn;

    [SerializeField]
    private GameObject difficultyNormalLayer;

    [SerializeField]
    private GameObject difficultyHardLayer;

    [Header("Resources")]
    [SerializeField]
    private SpriteResource defaultResource;

    [SerializeField]
    private SpriteResource cubeResource;

    [SerializeField]
    private SpriteResource specialResource;

    private WorldDataManager worldDataManager_;
    private PlayerMascotService mascotService_;
    private PlayerGameService gameService_;
    private PlayerFlagService flagService_;
    /// <summary>
    /// levelId_ and levelKind_ are set in OnOpen and read later by OnStartClick and
    /// ApplySpriteResource.
    /// </summary>
    private LevelId levelId_;
    private LevelKind levelKind_;

    /// <summary>
    /// Id of the last mascot created. It is null at first, so the first open always creates one.
    /// </summary>
    private string cachedMascot_;

    /// <summary>
    /// Same mapping as the result popup: anything other than cube or special becomes DEFAULT.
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

    protected override void OnAwake()
    {
        // Resolved once here. OnOpen and the click handlers depend on these services.
        worldDataManager_ = Backpack.Locator.Resolve<WorldDataManager>();
        var backend = Backpack.Locator.Resolve<PlayerStateManager>();
        mascotService_ = backend.GetService<PlayerMascotService>();
        gameService_ = backend.GetService<PlayerGameService>();
        flagService_ = backend.GetService<PlayerFlagService>();

        startButton.SetClickHandler(OnStartClick);
        // Both buttons share one handler that flips the state, so tapping either one toggles,
        // whichever is shown.
        difficultyNormalBtn.SetClickHandler(OnDifficultyToggleClick);
        difficultyHardBtn.SetClickHandler(OnDifficultyToggleClick);
    }

    public override string[] GetActiveBarOptions()
    {
        return new string[] { "heart_bar_option_default" };
    }

    private void OnStartClick()
    {
        // If the heart check fails, no level is started.
        if (!GameStartHelper.CheckHeart()) {
            return;
        }

        var isHardMode = IsHardModeOn();
        var option = PlayerGameService.StartLevelOptions.NONE;
        // HARD_MODE is added only when the toggle is on and the level has a challenge. This
        // matters because the hard layer keeps its previous state on levels without one.
        if (isHardMode && gameService_.HasChallenge(levelId_)) {
            option |= PlayerGameService.StartLevelOptions.HARD_MODE;
        }

        // Flags accumulate. A hard-mode cube level gets HARD_MODE | CUBE_LEVEL.
        if (levelKind_ == LevelKind.CUBE_LEVEL) {
            option |= PlayerGameService.StartLevelOptions.CUBE_LEVEL;
        }

        GameStartHelper.StartLevel(levelId_, option);
    }

    private void OnDifficultyToggleClick()
    {
        ToggleDifficulty();
        // Saved after flipping, so the next popup with a challenge starts from this choice.
        flagService_.HardModeChecked = IsHardModeOn();
    }

    protected override void OnOpen()
    {
        levelId_ = Prop.LevelId;
        bool isCubeLevel = gameService_.IsPlayableCubeLevel(levelId_);
        // The kind depends on both the id and whether the cube level is currently playable.
        levelKind_ = LevelKindUtility.GetLevelKind(levelId_, isCubeLevel);

        var levelData = worldDataManager_.GetLevelData(levelId_);
        // Without level data, OnOpen returns with levelId_ already updated, but the rest of the UI
        // keeps what it showed before.
        if (levelData == null) {
            return;
        }
        var levelState = gameService_.GetLevelState(levelId_);
        int collectedStars = levelState.collectedStars;
        int bestScore = levelState.bestScore;
        var challengeStates = levelState.GetChallengeStates();
        string mission = PlayModeInfoProvider.GetPlayModeInfo(levelData.mode).GetLocalizedMissionText();
        bool hasChallenge = gameService_.HasChallenge(levelId_);
        string mascotId = mascotService_.GetAppropriateMascotId(levelId_);
        string title = LevelTitleUtility.GetLocalizedLevelTitle(levelId_);

        UpdateStars(collectedStars);
        UpdateTexts(title, mission, bestScore);
        UpdateTrophies(hasChallenge, challengeStates);
        UpdateDifficultyPanel(hasChallenge);
        ApplySpriteResource(levelKind_);
        CreateMascot(mascotId);

        UpdateLeaderboard();
    }

    private void UpdateStars(int starCount)
    {
        for (int i = 0; i < stars.Length; ++i) {
            // The first starCount stars are shown. With 2 stars and 3 slots, indices 0 and 1 are
            // active.
            var activeFlag = (i < starCount);
            stars[i].SetActive(activeFlag);
        }
    }

    private void UpdateTexts(string title, string mission, int bestScore)
    {
        titleText.text = title;
        missionText.text = mission;
        bestScoreText.text = bestScore.ToString();
    }

    private void UpdateTrophies(bool hasChallenge, LevelChallengeState challengeStates)
    {
        // Shows either the trophy stand or the plain stand. Trophies are updated only when there
        // is a challenge.
        scoreStandWithTrophy.SetActive(hasChallenge);
        scoreStand.SetActive(!hasChallenge);
        if (!hasChallenge) return;
        for (int flag_i = 0; flag_i < trophies.Length; ++flag_i) {
            // Each trophy index is converted to its phase success flag, and the trophy is shown
            // when that flag is set in the challenge states.
            var phaseSuccessFlag = flag_i.GetPhaseSuccessFlag();
            var activeFlag = challengeStates.IsSet(phaseSuccessFlag);
            trophies[flag_i].SetActive(activeFlag);
        }
    }

    private void UpdateDifficultyPanel(bool hasChallenge)
    {
        difficultyPanel.SetActive(hasChallenge);
        if (!hasChallenge) return;

        // Restores the last saved hard-mode choice.
        SetDifficultyToggle(flagService_.HardModeChecked);
    }

    private void ApplySpriteResource(LevelKind levelKind)
    {
        var kind = GetKind(levelKind);
        var resource = SelectSpriteResource(kind);
        titleBar.sprite = resource.titleSpr;
        bottomBox.sprite = resource.boxSpr;
        missionBox.sprite = resource.missionBoxSpr;
        difficultyBox.sprite = resource.difficultyBoxSpr;
        // The cube group is shown only for cube levels, and it reads the levelKind_ field rather
        // than the parameter.
        cubeGroup.SetActive(levelKind_ == LevelKind.CUBE_LEVEL);
    }

    private void UpdateLeaderboard()
    {
        // With the feature off, the leaderboard is hidden and the panel moved to x 0. With it on,
        // this method only refreshes the board and does not reactivate it or restore the x.
        if (!GameConfig.Default.features.leaderboard) {
            leaderboard.gameObject.SetActive(false);
            basePanel.transform.SetLocalX(0);
            return;
        }

        leaderboard.UpdateLeaderboard(Prop.LevelId);
    }

    private void ToggleDifficulty()
    {
        // Flips based on the layer's current state.
        SetDifficultyToggle(!IsHardModeOn());
    }

    private void SetDifficultyToggle(bool isHardMode)
    {
        difficultyHardLayer.SetActive(isHardMode);
        difficultyNormalLayer.SetActive(!isHardMode);
    }

    private bool IsHardModeOn()
    {
        // The layer's own active flag is the hard-mode state. activeSelf ignores parent
        // visibility, so it still reports correctly while the panel is hidden.
        return difficultyHardLayer.activeSelf;
    }

    private SpriteResource SelectSpriteResource(GameStartPopup.Kind kind)
    {
        switch (kind) {
        case Kind.CUBE_LEVEL:
            return cubeResource;
        case Kind.SPECIAL_LEVEL:
            return specialResource;
        default:
            return defaultResource;
        }
    }

    private void CreateMascot(string mascotId)
    {
        // The mascot is rebuilt only when the id changes. The START animation is set up only on
        // rebuild.
        if (cachedMascot_ != mascotId) {
            var mascot = PopupMascotUtility.ReplaceMascot(mascotParent, mascotId);
            PopupMascotUtility.SetupMascotAnimator(mascotId, mascot,
                                                   PopupMascotUtility.MascotAnimationType.START);
            cachedMascot_ = mascotId;
        }
    }
}
