using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the current player state and notifies subscribers through OnUpdate on clear and load.
/// </summary>
public sealed class PlayerStateStore
{
    public event Action OnUpdate;

    public PlayerState State => playerState_;

    private readonly PlayerStatePref playerStatePref_;

    private PlayerState playerState_ = new PlayerState();

    public PlayerStateStore(PlayerStatePref playerStatePref)
    {
        playerStatePref_ = playerStatePref;
    }

    /// <summary>
    /// PlayerStateStore @mark dirty - 상태 갱신 이벤트를 통해 외부에 변경을 알림.
    /// </summary>
    private void MarkDirty()
    {
        OnUpdate?.Invoke();
    }

    /// <summary>
    /// PlayerStateStore @clear state - 현재 상태를 초기화하고 갱신 이벤트를 알림.
    /// </summary>
    public void ClearState()
    {
        playerState_ = new PlayerState();
        MarkDirty();
    }

    /// <summary>
    /// PlayerStateStore @load state - 전달된 상태를 복사하고 버전/앱 변경 시 마이그레이션 수행.
    /// </summary>
    public void LoadState(
        Dictionary<string, object> stateSource,
        int stateVersion,
        string appVersion)
    {
        // Source values are overwritten onto the current state, so callers wanting a fresh state
        // clear first, as LoadFromDisk does.
        playerState_.LoadOverwrite(stateSource);

        // Migration runs when the saved state version is not 3 or the saved app version differs
        // from the running build.
        var versionDifferent =
            stateVersion != 3 ||
            appVersion != Application.version;
        if (versionDifferent)
        {
            MigrateState(playerState_, stateVersion, appVersion);
        }

        MarkDirty();
    }

    /// <summary>
    /// PlayerStateStore @load from disk - 디스크에서 상태를 불러와 초기화 후 로드.
    /// 
    /// @note initialize - 상태를 초기화하고 디스크에서 상태 파일을 읽음.
    /// @note version - 디스크에 저장된 상태 버전과 앱 버전을 읽음.
    /// @note load - 버전과 앱 버전 정보를 포함해 상태 로드 및 마이그레이션 수행.
    /// </summary>
    public void LoadFromDisk()
    {
        // Clearing first means a missing state file leaves a fresh default state and subscribers
        // are still notified.
        ClearState();

        var stateFile = playerStatePref_.LoadState();
        if (stateFile == null) return;

        var stateVersion = playerStatePref_.GetStateVersion();
        var appVersion = playerStatePref_.GetAppVersion();

        LoadState(stateFile, stateVersion, appVersion);
    }

    /// <summary>
    /// PlayerStateStore @save to prefs - 현재 상태를 PlayerPrefs로 저장.
    /// </summary>
    public void SaveToPrefs()
    {
        playerStatePref_.SaveState(playerState_);
    }

    /// <summary>
    /// PlayerStateStore @migrate state - 버전/앱 변경에 따른 과거 값 보정을 진행.
    /// </summary>
    private void MigrateState(
        PlayerState state,
        int stateVersion,
        string appVersion)
    {
        // Saves at state version 2 or earlier whose stay level is at least 61 get the all-clear
        // congrats level set to 61.
        if (stateVersion <= 2 && state.game.stayLevel >= 61)
        {
            state.flag.lastAllClearCongratsLevel = 61;
        }
    }
}
