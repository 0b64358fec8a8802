/*
 * Builds a snapshot of each finished phase from the game scene's action counters, active map and
 * challenge rule, and keeps successful results in one list and every result in another. Initialize
 * must run first: it binds the scene and finds or creates the four counters that CreatePhaseResult
 * reads. RecordPhaseResult builds a result and appends it to the lists. SaveState and RestoreState
 * let a caller roll both lists back to a saved set of successes.
 */
using System.Collections.Generic;
using ActionEngine;
using UnityEngine;

public sealed class PhaseResultTracker
{
    private GameScene gameContext_;

    /// <summary>
    /// Counters shared through the scene; they are null until Initialize runs, so CreatePhaseResult
    /// needs Initialize to have run first.
    /// </summary>
    private RotationPhaseActionCounter rotationCounter_;
    private StepPhaseActionCounter stepCounter_;
    private PlayTimeActionCounter timeCounter_;
    private OverallScoreActionCounter overallScoreCounter_;

    // Restore to saved state when next phase start
    private readonly List<PhaseResult> succeedPhaseResults_ = new List<PhaseResult>(10);
    // Would not restore to saved state when next phase start, that contains failed phase result
    private readonly List<PhaseResult> allPhaseResults_ = new List<PhaseResult>(10);

    public List<PhaseResult> SucceedPhaseResults
    {
        get { return succeedPhaseResults_; }
    }
    public List<PhaseResult> AllPhaseResults
    {
        get { return allPhaseResults_; }
    }

    public void Initialize(GameScene gameContext)
    {
        gameContext_ = gameContext;

        rotationCounter_ = gameContext_.FindOrCreateActionCounter<RotationPhaseActionCounter>();
        stepCounter_ = gameContext_.FindOrCreateActionCounter<StepPhaseActionCounter>();
        timeCounter_ = gameContext_.FindOrCreateActionCounter<PlayTimeActionCounter>();
        overallScoreCounter_ = gameContext_.FindOrCreateActionCounter<OverallScoreActionCounter>();
    }

    /// <summary>
    /// Hands out the success list object itself rather than a copy, so successes recorded later
    /// also appear in the returned list.
    /// </summary>
    public List<PhaseResult> SaveState()
    {
        return succeedPhaseResults_;
    }
    /// <summary>
    /// Both lists are rebuilt from the saved successes, so failed results recorded since the save
    /// are dropped. The saved entries are copied before the lists are cleared, so passing the object
    /// SaveState returned keeps its contents.
    /// </summary>
    public void RestoreState(List<PhaseResult> oldResults)
    {
        oldResults = new List<PhaseResult>(oldResults);
        succeedPhaseResults_.Clear();
        allPhaseResults_.Clear();
        for (int i = 0; i < oldResults.Count; i++)
        {
            var info = oldResults[i];
            allPhaseResults_.Add(info);
            succeedPhaseResults_.Add(info);
        }
    }

    /// <summary>
    /// A success goes into both lists; a failure goes only into the all-results list, so a later
    /// RestoreState drops it.
    /// </summary>
    public PhaseResult RecordPhaseResult(bool isSuccess)
    {
        int phaseIndex = gameContext_.PhaseIndex;
        PhaseResult phaseInfo = CreatePhaseResult(isSuccess);

        if (isSuccess)
        {
            succeedPhaseResults_.Add(phaseInfo);
        }
        allPhaseResults_.Add(phaseInfo);

        return phaseInfo;
    }

    /// <summary>
    /// Reads the counters and map at the moment of the call, so it should be called before anything
    /// resets them for the next phase.
    /// </summary>
    public PhaseResult CreatePhaseResult(bool isSuccess)
    {
        Map map = gameContext_.ActiveMap;
        int phaseIndex = gameContext_.PhaseIndex;

        // Stays false when no challenge rule is active.
        bool challengeSuccess = false;
        if(gameContext_.ChallengeRuleManager.CurrentRule != null)
        {
            challengeSuccess = gameContext_.ChallengeRuleManager.CurrentRule.IsSuccess;
        }

        PhaseResult phaseInfo = new PhaseResult
        ();
        phaseInfo.name = map.name;
        phaseInfo.phaseIndex = phaseIndex;
        phaseInfo.success = isSuccess;
        // The counter's TotalTime goes here, and its PhaseTime goes into time below.
        phaseInfo.totalTime = timeCounter_.TotalTime;

        MapLimitData limitData = map.limitData;
        int currentCookieScore = map.CookieFlatObjectManager.CurrentScore;
        int cookieScore = map.CookieFlatObjectManager.TotalScore;
        // Cubes mirror the current cookie score only on cube levels: with CurrentScore 7, a cube
        // level records cubes 7 and cookieScore 7, while any other level records cubes 0 and
        // cookieScore 7.
        int cubes = gameContext_.LevelKind == LevelKind.CUBE_LEVEL ? currentCookieScore : 0;

        // Limits come from the map's limit data and the counts from the counters, so each result
        // pairs usage with its cap.
        phaseInfo.maxRotation = limitData.rotationLimit;
        phaseInfo.maxStep = limitData.stepLimit;
        phaseInfo.maxTime = limitData.secondsLimit;
        phaseInfo.cookieScore = currentCookieScore;
        phaseInfo.maxCookieScore = cookieScore;
        phaseInfo.cubes = cubes;
        phaseInfo.rotation = rotationCounter_.Count;
        phaseInfo.step = stepCounter_.Count;
        phaseInfo.time = timeCounter_.PhaseTime;
        phaseInfo.challengeSuccess = challengeSuccess;
        phaseInfo.overallScore = overallScoreCounter_.OverallScore;

        return phaseInfo;
    }
}
