using System.Collections.Generic;

/// <summary>
/// Save some state of game scene, useful for retry later
/// </summary>
public sealed class GameSceneSavedState
{
    /// <summary>
    /// -1 means nothing has been saved yet.
    /// </summary>
    public int savedPhaseIndex = -1; // phase list's order is runtime order, not map index, go to <see cref="PhaseListSystem.CreatePhaseList"/> for more detail
    public int activeMapIndex = -1; // index of active map, same as phase list's order
    public List<PhaseResult> savedPhaseResults; // saved phase results
    public PlayModeState savedPlayModeState; // saved status of game scene
    public Dictionary<string, object> actionCounterState; // saved action counter state
}

/// <summary>
/// Save parameters used to load game scene
/// </summary>
public sealed class GameSceneParam
{
    public bool isPlayingFromEditor;
    public LevelParameters levelParameters;
    public bool isRetry;
    public bool disableIntro;
    public int retryCount;
    public bool watchSequenceInWorldMap = true;
    /// <summary>
    /// -1 means no hint case has been chosen.
    /// </summary>
    public int hintCaseNo = -1;
    public bool playHint;
    public MapPackage[] cachedMapPkgs;
    public GameSceneSavedState savedState;

    /// <summary>
    /// Create a cloned object, with shallow copy
    /// </summary>
    /// <returns></returns>
    public GameSceneParam Clone()
    {
        // Shallow copy, so levelParameters, cachedMapPkgs and savedState stay shared with the
        // source; replace them rather than mutate them if the clone must differ.
        return (GameSceneParam)MemberwiseClone();
    }
}
