/*
 * Holds one run's result as a value record: score, stars, best scores, trophy flags from earlier
 * runs and from this run, and statistics summed over phases. GameResultDataBuilder fills it from
 * the saved level state, the run's counters and the phase tracker. Each build resets the struct
 * and applies steps in a fixed order; the failure build skips the current score, stars and
 * trophies, so those keep default values. FakeGameResultDataBuilder returns a result for a given
 * score and star count with fixed statistics and every current trophy set.
 */
using Backpack;
using ActionEngine;

public struct GameResultData
{
    public LevelChallengeState oldTrophies;
    public LevelChallengeState curTrophies;
    public int stars;
    public int overallScore;
    public int bestScore;
    public int oldBestScore;
    public float totalTime;
    public int cookieScore;
    public int maxCookieScore;
    public int rotations;
    public int steps;
    public int collectedCubes;
    public bool testFriendBeaten;

    public LevelChallengeState GetAllTrophies()
    {
        // Bitwise OR, so a trophy counts if it was earned in either an earlier run or this one.
        return oldTrophies | curTrophies;
    }
}

public sealed class FakeGameResultDataBuilder
{
    private readonly PlayerGameService gameService_;
    private readonly LevelId levelId_;

    public FakeGameResultDataBuilder(LevelId levelId)
    {
        gameService_ = Locator.Resolve<PlayerStateManager>().GetService<PlayerGameService>();
        levelId_ = levelId;
    }

    public GameResultData Build(int score, int stars, int trophyCount, bool testFriendBeaten = false)
    {
        var state = gameService_.GetLevelState(levelId_);
        // bestScore is the larger of the saved best and the given score: saved 200 with score 150
        // gives bestScore 200 and oldBestScore 200.
        return new GameResultData
        {
            overallScore = score,
            bestScore = UnityEngine.Mathf.Max(state.bestScore, score),
            oldBestScore = state.bestScore,
            stars = stars,
            oldTrophies = state.GetChallengeStates(),
            curTrophies = LevelChallengeState.ALL,
            totalTime = 60,
            cookieScore = 10,
            maxCookieScore = 10,
            rotations = 10,
            steps = 10,
            collectedCubes = 0,
            testFriendBeaten = testFriendBeaten
        };
    }
}

/// <summary>
/// GameResultDataの作成を行います。
/// 今のところ動作を参照してるだけなのでBuilderパターンではありません。
/// </summary>
public sealed class GameResultDataBuilder
{
    private readonly PlayerGameService gameService_;
    private readonly PlayRuleDataProvider playRuleProvider_;
    private readonly LevelId levelId_;
    private readonly OverallScoreActionCounter scoreCounter_;
    private readonly PlayTimeActionCounter timeCounter_;
    private readonly PhaseResultTracker resultTracker_;

    /// <summary>
    /// Reused across builds; PrepareData resets it, so each returned copy is independent of earlier
    /// calls.
    /// </summary>
    private GameResultData data_;

    public GameResultDataBuilder(LevelId levelId,
                                 OverallScoreActionCounter scoreCounter,
                                 PlayTimeActionCounter timeCounter,
                                 PhaseResultTracker resultTracker)
    {
        gameService_ = Locator.Resolve<PlayerStateManager>().GetService<PlayerGameService>();
        playRuleProvider_ = Locator.Resolve<DataManager>().GetProvider<PlayRuleDataProvider>();
        levelId_ = levelId;
        scoreCounter_ = scoreCounter;
        timeCounter_ = timeCounter;
        resultTracker_ = resultTracker;
    }

    public GameResultData BuildForSuccess()
    {
        PrepareData();
        // Must run before ApplyCurrentGameScore, which raises bestScore by taking the maximum
        // against the saved value loaded here.
        ApplyOldBestScore();
        ApplyOldTrophies();
        ApplyCurrentGameScore();
        ApplyCurrentGameTrophies();
        ApplyExtraRecords();
        return data_;
    }

    public GameResultData BuildForFailure()
    {
        PrepareData();
        ApplyOldBestScore();
        ApplyOldTrophies();
        // On failure, bestScore keeps the saved best while overallScore, stars and curTrophies
        // stay at their defaults.
        ApplyExtraRecords();
        return data_;
    }

    private void PrepareData()
    {
        data_ = default(GameResultData);
    }

    private void ApplyOldBestScore()
    {
        var state = gameService_.GetLevelState(levelId_);
        data_.bestScore = state.bestScore;
        data_.oldBestScore = state.bestScore;
    }

    private void ApplyOldTrophies()
    {
        var state = gameService_.GetLevelState(levelId_);
        data_.oldTrophies = state.GetChallengeStates();
    }

    /// <summary>
    /// Sets the phase bit for index i only when that entry's challenge succeeded; i is the position
    /// in SucceedPhaseResults.
    /// </summary>
    private void ApplyCurrentGameTrophies()
    {
        var results = resultTracker_.SucceedPhaseResults;
        for (var i = 0; i < results.Count; i++)
        {
            if (!results[i].challengeSuccess)
            {
                continue;
            }
            data_.curTrophies |= LevelChallengeStateUtility.GetPhaseSuccessFlag(i);
        }
    }

    private void ApplyCurrentGameScore()
    {
        var score = scoreCounter_.OverallScore;
        // PercentForStar is passed to the score config's ComputeStars. The score is cast to int
        // for both overallScore and the maximum with the saved best: saved 300 and a run of 250
        // keep bestScore at 300 while overallScore is 250.
        var star = scoreCounter_.PercentForStar;
        var scoreConfig = playRuleProvider_.PlayRule.score_config;
        data_.overallScore = (int)score;
        data_.stars = scoreConfig.ComputeStars(star);
        data_.bestScore = UnityEngine.Mathf.Max(data_.bestScore, (int)score);
    }

    /// <summary>
    /// Time comes from the play time counter for the whole run. The other totals are zeroed and
    /// then summed only over entries in SucceedPhaseResults, so a failure build still counts phases
    /// completed before the failure.
    /// </summary>
    private void ApplyExtraRecords()
    {
        data_.totalTime = timeCounter_.TotalTime;
        data_.maxCookieScore = 0;
        data_.cookieScore = 0;
        data_.rotations = 0;
        data_.steps = 0;
        data_.collectedCubes = 0;
        for (var i = 0; i < resultTracker_.SucceedPhaseResults.Count; i++)
        {
            var result = resultTracker_.SucceedPhaseResults[i];
            data_.maxCookieScore += result.maxCookieScore;
            data_.cookieScore += result.cookieScore;
            data_.rotations += result.rotation;
            data_.steps += result.step;
            data_.collectedCubes += result.cubes;
        }
    }
}
