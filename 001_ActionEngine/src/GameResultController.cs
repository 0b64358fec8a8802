/*
 * Runs the end-of-level sequence once the outcome is known. FinishGame starts a coroutine on the
 * scene that stops the character and input, plays a clear or fail animation, hides the in-game UI
 * and records play time, then branches into the clear or failure flow. On a clear, the level is
 * completed through the player game service, achievements are checked and state is saved, and
 * friend scores may be fetched with a time limit. The result popup opens after a camera zoom and a
 * three-second wait. Friend scores are ranked at the old and new score to find a beaten friend,
 * and feedback is asked only after that friend's popup is dismissed.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using SocialGaming;
using UnityPromise;
using Backpack;

public sealed class GameResultController
{
    private readonly GameConfig gameConfig_;
    private readonly GameManager gameManager_;
    private readonly GamePurchaseManager gamePurchaseManager_;
    private readonly GameScene gameContext_;
    private readonly Character character_;
    private readonly UserFeedbackManager userFeedbackManager_;
    private readonly ShareManager shareManager_;
    private readonly IGamingBridge gamingBridge_;
    private readonly WorldDataManager worldDataManager_;
    private readonly PlayerStateManager playerStateManager_;
    private readonly DataManager dataManager_;
    private readonly PlayerGameService gameService_;
    private readonly GameResultData resultData_;
    private readonly bool isPlayingTutorial_;
    private readonly bool isLastTutorial_;
    private readonly bool leaderboardAvailable_;
    private readonly bool dismissAvailable_;

    public GameResultController(GameResultData resultData)
    {
        gameConfig_ = Locator.Resolve<GameConfig>();
        gameManager_ = Locator.Resolve<GameManager>();
        gamePurchaseManager_ = Locator.Resolve<GamePurchaseManager>();
        gameContext_ = Locator.Resolve<GameScene>();
        character_ = Locator.Resolve<Character>();
        userFeedbackManager_ = Locator.Resolve<UserFeedbackManager>();
        shareManager_ = Locator.Resolve<ShareManager>();
        gamingBridge_ = Locator.Resolve<IGamingBridge>();
        worldDataManager_ = Locator.Resolve<WorldDataManager>();
        playerStateManager_ = Locator.Resolve<PlayerStateManager>();
        dataManager_ = Locator.Resolve<DataManager>();
        gameService_ = playerStateManager_.GetService<PlayerGameService>();
        resultData_ = resultData;
        var levelId = gameContext_.LevelParameters.levelId;
        var playRule = dataManager_.GetProvider<PlayRuleDataProvider>().PlayRule;
        isPlayingTutorial_ = gameContext_.LevelParameters.isTutorial;
        // True only for a world level whose level number equals the play rule's
        // last_tutorial_level; GoNextIfCompleted uses it to decide whether the tutorial chain
        // continues.
        isLastTutorial_ = levelId.IsWorldLevel && playRule.last_tutorial_level == levelId.level;
        // The leaderboard is shown and friend scores are fetched only outside tutorials and only
        // when the config feature flag is on.
        leaderboardAvailable_ = !isPlayingTutorial_ && gameConfig_.features.leaderboard;
        // During a tutorial the result popup cannot be dismissed, because CreatePopupProp passes
        // the negation to SetDisableDismiss.
        dismissAvailable_ = !isPlayingTutorial_;
    }

    public void FinishGame(bool isSuccess)
    {
        // The coroutine is hosted by the scene object, so it runs as long as that Unity component
        // keeps running coroutines.
        gameContext_.StartCoroutine(_FinishGame(isSuccess));
    }

    private IEnumerator _FinishGame(bool isSuccess)
    {
        // Controls are locked and the UI is hidden before any wait, so the player cannot act
        // during the multi-second result sequence.
        _PreventControls();
        _PlayCharacterAnimationByResult(isSuccess);
        _HideAllUIs();

        gameContext_.TryRecordPlayTime();
        if (isSuccess)
        {
            yield return gameContext_.StartCoroutine(OnLevelCleared());
        }
        else
        {
            yield return gameContext_.StartCoroutine(OnLevelFailure());
        }
    }

    private void _PreventControls()
    {
        character_.Stop();
        character_.MakeUnmovable();
        ClickAndGoController.Instance.enabled = false;
    }

    private void _PlayCharacterAnimationByResult(bool isSuccess)
    {
        if (isSuccess)
        {
            character_.SetAnimState<CharacterClearAnimState>();
        }
        else
        {
            character_.SetAnimState<CharacterFailAnimState>();
        }
    }

    private void _HideAllUIs()
    {
        StatusGroup.Instance.Hide(true);
        CharacterControlDisplay.Instance.Hide(true);
        MenuDisplay.Instance.Hide();
        InGameDescText.Instance.Hide();
        FeedbackNoticeController.Instance.Unkeep();
    }

    private IEnumerator OnLevelCleared()
    {
        var levelId = gameContext_.LevelParameters.levelId;
        BGMPlayer.instance.Play("StageClear");

        // CompleteLevel is called before the achievement checks and SavePersistentStates, and its
        // result later supplies the bonus cube count shown in the popup.
        var completeResult = gameService_.CompleteLevel(levelId, resultData_);
        AchievementManager.Check<CollectStarAAction>();
        AchievementManager.Check<CollectTrophyAAction>();
        AchievementManager.Check<WorldClearAAction>();
        AchievementManager.Check<WorldPerfectClearAAction>();
        AchievementManager.Check<SpecialLevelAAction>();
        gameManager_.SavePersistentStates();

        var _levelId = levelId.ToResourceIdentifier();
        // Stays null when the player is not authorized, the leaderboard is unavailable, or the
        // request fails or takes longer than one second; null later means no friend comparison.
        List<ScoreInfo> friendScores = null;
        if (gamingBridge_.IsAuthorized() && leaderboardAvailable_)
        {
            // With rethrowIfRejected false, a rejected or timed-out request does not stop this
            // coroutine; the Then callback simply never assigns the list.
            yield return Promise.RunAsCoroutine(
                gamingBridge_.GetFriendScores(_levelId).Then(x => friendScores = x).WithTimeout(timeoutSec: 1f),
                rethrowIfRejected: false
            );
        }

        yield return gameContext_.StartCoroutine(ShowResultOnComplete(completeResult, friendScores));
    }

    private IEnumerator ShowResultOnComplete(CompleteLevelResult completeResult, List<ScoreInfo> friendScores)
    {
        // Locks focus on the character and zooms the projection with an OutBack ease, then waits
        // three seconds before the popup, matching the failure flow.
        ViewCameraFocus.instance.focusAlpha = Vector3.zero;
        ViewCameraFocus.instance.Lock(character_.Position);
        ViewCamera.instance.SwitchProjectionSize(2f, 1f, ease: Ease.OutBack);

        yield return new WaitForSeconds(3f);

        ContrastController.instance.contrast = 0f;
        ResultBackgroundDisplay.Instance.Show(true);

        var prop = CreatePopupProp();
        prop.SetOnShareClick(OnShareClick);

        var isFirstClear = gameContext_.IsFirstClear;
        var isCubeLevel = gameContext_.LevelParameters.playCubeLevel;
        var tagType = GameResultPopup.TagType.NONE;
        // The cube-level tag takes precedence over the first-clear tag, so a first clear of a cube
        // level shows CUBE_LEVEL.
        if (isCubeLevel)
        {
            tagType = GameResultPopup.TagType.CUBE_LEVEL;
        }
        else if (isFirstClear)
        {
            tagType = GameResultPopup.TagType.FIRST_CLEAR;
        }

        prop.SetCleared(true);
        prop.SetTagType(tagType);
        prop.SetBonusCubes(completeResult.bonusCube);
        prop.SetResultData(resultData_);
        if (isCubeLevel)
        {
            // Cube levels replace the retry callback set in CreatePopupProp with null.
            prop.SetOnRetryClick(null);
        }

        FriendBeatenPopupProp beatenPopupProp = null;
        var scoresAvailable = friendScores != null;
        var socialGamingAvailable = gamingBridge_.IsAuthorized();
        if (scoresAvailable && socialGamingAvailable)
        {
            var userGameId = gamingBridge_.GetUserGameId();

            LeaderboardItemFactory factory = new LeaderboardItemFactory(gamingBridge_);
            // Two rankings are built from the same friend list: one with the player's entry set to
            // the old best score and one with this run's score, so ranks before and after can be
            // compared.
            List<LeaderboardItem> itemsWithOldScore =
                factory.MakeLeaderboardItems(EditScore(friendScores, userGameId, resultData_.oldBestScore));
            List<LeaderboardItem> itemsWithCurScore =
                factory.MakeLeaderboardItems(EditScore(friendScores, userGameId, resultData_.overallScore));

            LeaderboardItem oldMe = itemsWithOldScore.Find(x => x.gameId == userGameId);
            LeaderboardItem newMe = itemsWithCurScore.Find(x => x.gameId == userGameId);

            // Picks the first other player in the old ranking whose score is at least the player's
            // old best and below this run's score. Example: old best 100, run 150; a friend at 120
            // is beaten, but a friend at 150 is not, because the upper bound is strict.
            LeaderboardItem beatenFriend = itemsWithOldScore.Find(x =>
                x.gameId != userGameId && x.score >= oldMe.score && x.score < newMe.score
            );

            // testFriendBeaten forces the popup when no real friend qualifies, and the player's
            // own old entry stands in as the beaten friend.
            if (resultData_.testFriendBeaten && beatenFriend == null)
            {
                beatenFriend = oldMe;
            }

            if (beatenFriend != null)
            {
                beatenPopupProp = Popup<FriendBeatenPopup, FriendBeatenPopupProp>.Create();
                beatenPopupProp.SetRank(newMe.rank);
                beatenPopupProp.SetFriendRank(beatenFriend.rank);
                beatenPopupProp.SetFriendName(beatenFriend.name);
                beatenPopupProp.SetFriendImageURL(beatenFriend.imageUrl);
                beatenPopupProp.SetPlayerImageURL(newMe.imageUrl);

                // The share uses the beaten friend's entry from the current-score ranking, so its
                // rank reflects the order after this run.
                var beatenFriendWithCurScore = itemsWithCurScore.Find(x => x.gameId == beatenFriend.gameId);
                beatenPopupProp.SetOnShareClick(() => ShareFriendBeaten(newMe, beatenFriendWithCurScore));

                // The friend popup is handed to the result popup and is not opened here.
                prop.SetFriendBeatenPopupProp(beatenPopupProp);
            }
        }

        prop.Open();

        // feedback
        if (userFeedbackManager_.IsPossibleToAsk())
        {
            var delayBeforeFeedback = 3.3f;
            yield return new WaitForSeconds(delayBeforeFeedback);

            // After 3.3 seconds the coroutine polls each frame until any friend-beaten popup is
            // dismissed, so the feedback prompt never overlaps it.
            while (beatenPopupProp != null && !beatenPopupProp.Dismissed)
            {
                yield return null;
            }
            AskFeedback();
        }
    }

    private void ShareFriendBeaten(LeaderboardItem meItem, LeaderboardItem otherItem)
    {
        var me = new FriendBeatenProfile
        {
            name = meItem.name,
            profileUrl = meItem.imageUrl,
            rank = meItem.rank,
            score = meItem.score
        };
        var other = new FriendBeatenProfile
        {
            name = otherItem.name,
            profileUrl = otherItem.imageUrl,
            rank = otherItem.rank,
            score = otherItem.score
        };

        var param = new FriendBeatenShareParam
        {
            levelTitle = gameContext_.GetLocalizedLevelTitle(),
            me = me,
            other = other
        };
        shareManager_.ShareFriendBeaten(param);
    }

    /// <summary>
    /// Returns a new list without the caller's list being modified: every entry with gameId is
    /// dropped and one entry with newScore is appended last. Example: [A:50, me:80] with 120 gives
    /// [A:50, me:120], and a player with no entry still gets one.
    /// </summary>
    private static List<ScoreInfo> EditScore(List<ScoreInfo> scores, string gameId, int newScore)
    {
        var editedScores = new List<ScoreInfo>();
        for (var i = 0; i < scores.Count; i++)
        {
            var score = scores[i];
            if (score.gameId == gameId)
            {
                continue;
            }

            editedScores.Add(score);
        }
        editedScores.Add(new ScoreInfo { gameId = gameId, score = newScore });

        return editedScores;
    }

    private void AskFeedback()
    {
        var playerRecordService = Locator.Resolve<PlayerStateManager>().GetService<PlayerRecordService>();
        var lastPlayableLevel = worldDataManager_.GetLastPlayableLevel();
        // The record state "totalPlaytime" is cast to int before being passed to the feedback
        // manager.
        var totalPlayTime = (int) playerRecordService.GetState("totalPlaytime").value;
        var currentLevel = gameService_.GetStayLevel();
        userFeedbackManager_.AskUserFeedbackIfPossible(currentLevel, resultData_.stars, lastPlayableLevel, totalPlayTime);
    }

    /// <summary>
    /// The failure flow does not complete or save the level and skips the leaderboard comparison
    /// and the feedback request. It plays the failure sounds, then uses the same zoom and
    /// three-second wait before opening the popup with cleared false.
    /// </summary>
    private IEnumerator OnLevelFailure()
    {
        BGMPlayer.instance.Play("StageFailure", loop: false);
        SoundPlayer.Play("Wrong", -1f, 1f, false);
        SoundPlayer.Play("Depressed", -1f, 1f, false);


        ViewCameraFocus.instance.focusAlpha = Vector3.zero;
        ViewCameraFocus.instance.Lock(character_.Position);
        ViewCamera.instance.SwitchProjectionSize(2f, 1f, ease: Ease.OutBack);

        yield return new WaitForSeconds(3f);

        ContrastController.instance.contrast = 0f;
        ResultBackgroundDisplay.Instance.Show(false);

        var prop = CreatePopupProp();
        prop.SetCleared(false);
        prop.SetResultData(resultData_);

        prop.Open();
    }

    /// <summary>
    /// Popup setup shared by both outcomes; callers then set the cleared state and may override the
    /// callbacks set here.
    /// </summary>
    private GameResultPopupProp CreatePopupProp()
    {
        var levelId = gameContext_.LevelParameters.levelId;

        var prop = Popup<GameResultPopup, GameResultPopupProp>.Create();
        prop.SetOnCancelClick(() => gameContext_.GoWorldMapFromResult());
        prop.SetOnRetryClick(() => gameContext_.RestartFromResult());
        prop.SetOnGoNextClick(GoNextIfCompleted);
        prop.SetMascotId(gameContext_.PlayingMascotId);
        prop.SetTitle(gameContext_.GetLocalizedLevelTitle());
        prop.SetLevelId(levelId);
        prop.SetKind(GameResultPopup.GetKind(gameContext_.LevelKind));
        prop.SetTrophyPanelVisible(gameContext_.ChallengeRuleManager.HasChallenge);
        prop.SetLeaderboardVisible(leaderboardAvailable_);
        prop.SetDisableDismiss(!dismissAvailable_);
        return prop;
    }

    private void OnShareClick()
    {
        // Trophies combine earlier runs and this run through GetAllTrophies, and totalTime is cast
        // to int for the time field.
        var param = new ResultShareParam
        {
            levelTitle = gameContext_.GetLocalizedLevelTitle(),
            levelId = gameContext_.LevelParameters.levelId,
            stars = resultData_.stars,
            score = resultData_.overallScore,
            bestScore = resultData_.bestScore,
            mascotId = gameContext_.PlayingMascotId,
            showTrophies = gameContext_.ChallengeRuleManager.HasChallenge,
            trophies = resultData_.GetAllTrophies(),
            firstClear = gameContext_.IsFirstClear,
            kind = ResultShare.GetKind(gameContext_.LevelKind),
            time = (int)resultData_.totalTime,
            cookies = resultData_.cookieScore,
            maxCookies = resultData_.maxCookieScore,
            rotation = resultData_.rotations,
            move = resultData_.steps
        };
        shareManager_.ShareResult(param);
    }

    public void GoNextIfCompleted()
    {
        var levelId = gameContext_.LevelParameters.levelId;

        // Inside a tutorial chain (a world level that is a tutorial but not the last one), the
        // next tutorial starts directly at the player's stay level and the world map is skipped.
        if (levelId.IsWorldLevel && isPlayingTutorial_ && !isLastTutorial_)
        {
            GameStartHelper.StartTutorialLevelDirectly(LevelId.WorldLevel(gameService_.GetStayLevel()));
            return;
        }

        var sceneParam = World3DSceneParam.Type.GO_NEXT_CLEARED_LEVEL;
        // When the scene asked to watch the sequence in the world map, the map is loaded with
        // GO_NEW_LEVEL instead of GO_NEXT_CLEARED_LEVEL.
        if (gameContext_.SceneParameters.watchSequenceInWorldMap)
        {
            sceneParam = World3DSceneParam.Type.GO_NEW_LEVEL;
        }
        SceneLoader.Load("WorldMapScene", new World3DSceneParam(sceneParam, levelId));
    }
}
