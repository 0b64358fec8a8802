using UnityEngine;

/// <summary>
/// Exposes one-off player flags and counters as properties over the flag section of the root player
/// state. Each setter writes the value and then calls MarkDirty on that section. There is no cached
/// copy to keep in sync.
/// </summary>
public sealed class PlayerFlagService : PlayerStateServiceBase
{
    /// <summary>
    /// This is read from RootState on every access, so the properties follow whatever PlayerState
    /// the store currently holds.
    /// </summary>
    private PlayerFlagState State => RootState.flag;

    protected override void OnInitialize()
    {
        // No-op.
    }

    public bool WorldIntroHasPlayed
    {
        get => State.worldIntroHasPlayed;
        // All setters follow this pattern. MarkDirty is called even when the new value equals the
        // old one.
        set
        {
            State.worldIntroHasPlayed = value;
            State.MarkDirty();
        }
    }

    public bool CubeLevelUnlockedHasPlayed
    {
        get => State.cubeLevelUnlockedPlayed;
        set
        {
            State.cubeLevelUnlockedPlayed = value;
            State.MarkDirty();
        }
    }

    public int LastBossAppearLevel
    {
        get => State.lastBossAppearLevel;
        set
        {
            State.lastBossAppearLevel = value;
            State.MarkDirty();
        }
    }

    public int LastBossDieLevel
    {
        get => State.lastBossDieLevel;
        set
        {
            State.lastBossDieLevel = value;
            State.MarkDirty();
        }
    }

    public int LastAppearWorld
    {
        get => State.lastAppearWorld;
        set
        {
            State.lastAppearWorld = value;
            State.MarkDirty();
        }
    }
    
    public int UserFeedbackState
    {
        get => State.userFeedbackState;
        set
        {
            State.userFeedbackState = value;
            State.MarkDirty();
        }
    }

    public int LastAllClearCongratsLevel
    {
        get => State.lastAllClearCongratsLevel;
        set
        {
            State.lastAllClearCongratsLevel = value;
            State.MarkDirty();
        }
    }

    public bool BoughtPremium
    {
        get => State.boughtPremium;
        set
        {
            State.boughtPremium = value;
            State.MarkDirty();
        }
    }

    public bool HardModeUnlockedHasPlayed
    {
        get => State.hardModeUnlockedHasPlayed;
        set
        {
            State.hardModeUnlockedHasPlayed = value;
            State.MarkDirty();
        }
    }
    
    public bool HardModeChecked
    {
        get => State.hardModeChecked;
        set
        {
            State.hardModeChecked = value;
            State.MarkDirty();
        }
    }
}
