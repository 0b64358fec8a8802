/*
 * Game-specific console commands that DebugWindow tries when CommonDebugFunctions has no match.
 * Each acts directly on GameScene.instance: using up phase counters, skipping phases, switching a
 * phase's path case, or ending the level at once with fabricated result data.
 */
using UnityEngine;
using ActionEngine;

public static class GameDebugFunctions
{
    /// <summary>
    /// Names arrive already lowercased, so "np" and "NP" both run NextPhase.
    /// </summary>
    public static string _Alias(string funcName)
    {
        if (funcName == "np")
            return "nextphase";

        return funcName;
    }

    /// <summary>
    /// A negative count is measured from the limit: with Limit 20, Count 5 and -3, the amount
    /// passed is 20 - 5 - 3 = 12, three short of the 15 left.
    /// </summary>
    public static void ConsumeRotation(int count)
    {
        var counter = GameScene.instance.FindOrCreateActionCounter<RotationPhaseActionCounter>();
        if (count < 0)
            count = counter.Limit - counter.Count + count;
        counter.IncreaseCount(count);
    }

    public static void ConsumeStep(int count)
    {
        var counter = GameScene.instance.FindOrCreateActionCounter<StepPhaseActionCounter>();
        if (count < 0)
            count = counter.Limit - counter.Count + count;
        counter.IncreaseCount(count);
    }

    /// <summary>
    /// Negative time works the same way from the remaining time, truncated first: 45.7 remaining
    /// and -10 give 35.
    /// </summary>
    public static void ConsumeTime(int time)
    {
        var counter = GameScene.instance.FindOrCreateActionCounter<BossTimeActionCounter>();
        if (time < 0)
            time = (int)counter.RemainingTime + time;
        counter.IncreaseTime(time);
    }

    /// <summary>
    /// On the last map there is no next phase, so the level is cleared instead; otherwise the phase
    /// is finished and the next one starts from the current checkpoint's position.
    /// </summary>
    public static void NextPhase()
    {
        var game = GameScene.instance;

        if (game.ActiveMap.Next == null)
        {
            Clear();
            return;
        }

        game.FinishPhase(true);
        game.NextPhase(CheckpointFlatObject.Current.transform.position, PhaseControl.Direction.NORMAL);
    }

    public static void Case()
    {
        var game = GameScene.instance;
        var mapSystem = game.MapSystem;
        var map = mapSystem.ActiveMap;
        if (null == map.PathData)
        {
            Toast.instance.Enqueue("Case", "Can't find a path data");
            return;
        }

        int num = map.MapPackage.pathFile.GetDataCount();
        int caseIndex = map.CaseIndex;

        Toast.instance.Enqueue("Case", string.Format(
            "There are {0} cases, current is {1}", num, caseIndex));
    }

    /// <summary>
    /// The selection is written to the current phase's loaded package and takes effect through
    /// RetryFromCheckpoint.
    /// </summary>
    public static void Case(int caseIndex)
    {
        var game = GameScene.instance;
        var phaseIndex = game.PhaseIndex;
        var mapPkgs = game.LoadedMapPkgs;

        mapPkgs[phaseIndex].caseSelection = caseIndex;
        game.RetryFromCheckpoint();

        Toast.instance.Enqueue("Case", string.Format(
            "Case {0} has loaded", caseIndex));
    }

    /// <summary>
    /// Ends the level as a success with a result built for the current level id; the commands below
    /// differ only in the arguments given to Build.
    /// </summary>
    public static void Clear()
    {
        var builder = new FakeGameResultDataBuilder(GameScene.instance.LevelParameters.levelId);
        var result = builder.Build(500, 1, 1);
        GameScene.instance.FinishAsSuccessNow(result);
    }

    public static void PerfectClear()
    {
        var builder = new FakeGameResultDataBuilder(GameScene.instance.LevelParameters.levelId);
        var result = builder.Build(1500, 3, 2);
        GameScene.instance.FinishAsSuccessNow(result);
    }

    public static void ClearWithScore(int score)
    {
        var builder = new FakeGameResultDataBuilder(GameScene.instance.LevelParameters.levelId);
        var result = builder.Build(score, 3, 2);
        GameScene.instance.FinishAsSuccessNow(result);
    }

    public static void TestBeaten()
    {
        var builder = new FakeGameResultDataBuilder(GameScene.instance.LevelParameters.levelId);
        var result = builder.Build(1500, 3, 2, true);
        GameScene.instance.FinishAsSuccessNow(result);
    }

    public static void StopRotateLimiterIcon()
    {
        var limitStatus = StatusGroup.Instance.Find<LimitStatus>();
        limitStatus.StopRotateLimiterIconAction();
    }

    /// <summary>
    /// Like Case(int), but loads the hint scene for that case instead of retrying.
    /// </summary>
    public static void PlayBest(int caseIndex)
    {
        var game = GameScene.instance;
        var phaseIndex = game.PhaseIndex;
        var mapPkgs = game.LoadedMapPkgs;

        mapPkgs[phaseIndex].caseSelection = caseIndex;
        game.LoadHintScene(caseIndex);
    }
}
