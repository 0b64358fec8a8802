/*
 * Base for play-mode rules, plus the types that carry saved state and score data. Initialize runs
 * once per rule. It stores the scene, character and cookie manager, reads score weights and
 * computes best-path score and cost over all maps. It then resets the continue count, calls the
 * OnInitialize hook and restores any saved extra state. OnDestroy calls OnUninitialize only after
 * a completed Initialize, and subclasses customise behaviour through the virtual hooks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;


//-----------------------------------------------------------------------------
// PlayModeState
//-----------------------------------------------------------------------------
public sealed class PlayModeState
{
    /// <summary>
    /// May be null; RestoreState then skips the restore hook.
    /// </summary>
    public PlayModeExtraStateBase extraState;
}

//-----------------------------------------------------------------------------
// PlayModeExtraStateBase
//-----------------------------------------------------------------------------
public abstract class PlayModeExtraStateBase
{
    protected PlayModeExtraStateBase()
    {
    }
}

//-----------------------------------------------------------------------------
// PlayModeScoreData
//-----------------------------------------------------------------------------
public sealed class PlayModeScoreData
{
    /// <summary>
    /// ComputeScoreData overwrites every field. The weight fields get the rule's weights, which are
    /// 0 when no weight file is set, so these defaults do not survive.
    /// </summary>
    public float bestWayTotalScore = 0;
    public float bestWayTotalCost = 0;
    public float bigCookieOnlyTotalScore = 0;
    public float bigCookieOnlyTotalCost = 0;
    public float cookieScore = +100f;
    public float timeScore = -1f;
    public float rotationScore = -10f;
    public float stepScore = -3f;
}

//-----------------------------------------------------------------------------
// PlayModeRuleBase
//-----------------------------------------------------------------------------
public abstract class PlayModeRuleBase : MonoBehaviour
{
    public TextAsset weightFile;
    /// <summary>
    /// Names the top-level JSON object whose weights are read.
    /// </summary>
    public string weightType = "N";
    bool initialized_ = false;
    float cookieScore_;
    float rotationScore_;
    float stepScore_;
    float timeScore_;
    PlayModeScoreData scoreData_;

    public abstract PlayMode GetModeEnum();

    protected PlayModeRuleBase()
    {
    }

    protected GameScene GameContext
    {
        get;
        private set;
    }

    protected Character Character
    {
        get;
        private set;
    }

    protected Map ActiveMap
    {
        get { return GameContext.ActiveMap; }
    }

    protected CookieFlatObjectManager CookieManager
    {
        get;
        private set;
    }

    // properties
    public float CookieScore { get { return cookieScore_; } }
    public float RotationScore { get { return rotationScore_; } }
    public float StepScore { get { return stepScore_; } }
    public float TimeScore { get { return timeScore_; } }
    public PlayModeScoreData ScoreData { get { return scoreData_; } }

    public void Initialize(GameScene gameContext, GameSceneSavedState savedState)
    {
        // Repeated calls are ignored, so the hooks run at most once.
        if (initialized_ == true)
        {
            return;
        }

        initialized_ = true;

        GameContext = gameContext;
        Character = gameContext.Character;
        // Taken from the map active at initialize time.
        CookieManager = gameContext.ActiveMap.CookieFlatObjectManager;

        {
            // The file must hold an object under weightType with cookie_score, rotation_score,
            // step_score and time_score. A missing key throws. Without a file all four weights
            // stay 0.
            if (weightFile != null)
            {
                var json = weightFile.text;
                var obj = Json.Deserialize(json) as Dictionary<string, object>;
                var wObj = obj[weightType] as Dictionary<string, object>;
                cookieScore_ = Convert.ToSingle(wObj["cookie_score"]);
                rotationScore_ = Convert.ToSingle(wObj["rotation_score"]);
                stepScore_ = Convert.ToSingle(wObj["step_score"]);
                timeScore_ = Convert.ToSingle(wObj["time_score"]);
            }
            else
            {
            }
        }
        
        // Must follow the weight read, because both totals multiply by these weights.
        scoreData_ = ComputeScoreData(gameContext.LevelParameters.isHardMode);

        ResetContinueCount();
        // The hook runs before the restore, so restored extra state applies on top of what
        // OnInitialize set up.
        OnInitialize();

        if (savedState != null)
        {
            RestoreState(savedState.savedPlayModeState);
        }
    }

    void OnDestroy()
    {
        if (initialized_ == false)
        {
            return;
        }

        OnUninitialize();
    }

    public int ContinueCount
    {
        get; private set;
    }

    protected int IncreaseAndGetContinueCount()
    {
        // Capped at 6, so successive calls return 1, 2, 3, 4, 5, 6, 6.
        ContinueCount = Mathf.Min(ContinueCount + 1, 6);
        return ContinueCount;
    }

    protected void ResetContinueCount()
    {
        ContinueCount = 0;
    }

    PlayModeScoreData ComputeScoreData(bool isHardMode)
    {
        var scoreData = new PlayModeScoreData();
        // The best way uses each map's own best path in hard mode. The big-cookie-only figures
        // always use the non-hard path info.
        scoreData.bestWayTotalScore = ComputeBestPathTotalScore(isHardMode);
        scoreData.bestWayTotalCost = ComputeBestPathTotalCost(isHardMode);
        scoreData.bigCookieOnlyTotalScore = ComputeBestPathTotalScore(isHardMode:false);
        scoreData.bigCookieOnlyTotalCost = ComputeBestPathTotalCost(isHardMode:false);
        scoreData.cookieScore = cookieScore_;
        scoreData.rotationScore = rotationScore_;
        scoreData.stepScore = stepScore_;
        scoreData.timeScore = timeScore_;

        return scoreData;
    }

    /// <summary>
    /// Adds weighted path figures over all maps, with big cookies counted double. For example, with
    /// weights 100, -10, -3 and -1, a map with 2 big and 3 small cookies, 4 rotations, 20 steps and
    /// time 30 gives 400 + 300 - 40 - 60 - 30 = 570.
    /// </summary>
    protected virtual float ComputeBestPathTotalScore(bool isHardMode)
    {
        var maps = GameContext.MapSystem.Maps;
        var totalScore = 0.0f;
        for (var i = 0; i < maps.Count; i++)
        {
            var mapPkg = maps[i].MapPackage;
            // Maps without a path file are skipped, and in hard mode so are maps without PathData.
            if (mapPkg.pathFile == null)
            {
                continue;
            }

            var info = mapPkg.pathFile.BigCookieOnlyPathInfo;
            if (isHardMode)
            {
                var pathData = maps[i].PathData;
                if (pathData == null)
                {
                    continue;
                }
                info = pathData.BestPathInfo;
            }

            totalScore += cookieScore_ * info.bigCookieCount * 2;
            totalScore += cookieScore_ * info.smallCookieCount;
            totalScore += rotationScore_ * info.bestRotation;
            totalScore += stepScore_ * info.bestStep;
            totalScore += timeScore_ * info.bestTime;
        }

        // The clamp applies to the sum over all maps, not to each map.
        totalScore = Mathf.Max(totalScore, 0.0f);

        return totalScore;
    }

    /// <summary>
    /// Negates the penalty weights so that negative weights yield a positive cost. For the example
    /// above: 40 + 60 + 30 = 130. The result is not clamped.
    /// </summary>
    protected virtual float ComputeBestPathTotalCost(bool isHardMode)
    {
        var maps = GameContext.MapSystem.Maps;
        var totalCost = 0.0f;
        for (var i = 0; i < maps.Count; i++)
        {
            var mapPkg = maps[i].MapPackage;
            if (mapPkg.pathFile == null)
            {
                continue;
            }

            var info = mapPkg.pathFile.BigCookieOnlyPathInfo;
            if (isHardMode)
            {
                var pathData = maps[i].PathData;
                if (pathData == null)
                {
                    continue;
                }
                info = pathData.BestPathInfo;
            }

            totalCost += -rotationScore_ * info.bestRotation;
            totalCost += -stepScore_ * info.bestStep;
            totalCost += -timeScore_ * info.bestTime;
        }

        return totalCost;
    }

    // virtual public methods for derived classes
    public virtual void OnInitialize()
    {

    }

    public virtual void OnUninitialize()
    {

    }

    public virtual string GetDefaultBGM()
    {
        return "Game";
    }

    public virtual bool IsCheckpointRestartable()
    {
        return true;
    }

    /// <summary>
    /// Pairs with RestoreState, which Initialize calls with the saved playmode state.
    /// </summary>
    public PlayModeState SaveCurrentState()
    {
        return new PlayModeState()
        {
            extraState = OnSaveExtraState(),
        };
    }

    protected void RestoreState(PlayModeState state)
    {
        if (state.extraState != null)
        {
            OnRestoreExtraState(state.extraState);
        }
    }

    // virtual protected methods for derived classes
    virtual protected PlayModeExtraStateBase OnSaveExtraState()
    {
        return null;
    }

    virtual protected void OnRestoreExtraState(PlayModeExtraStateBase state)
    {
    }

    public virtual IEnumerator DoPlayIntro()
    {
        yield break;
    }

    public virtual void OnGameStart()
    {
    }
}
