/*
 * Preference block that stores a dump of the player state along with its format version and the
 * app version that wrote it. The loaders read these back so a caller can decide how to restore or
 * convert the dump.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerStatePref : PreferenceBase
{
    public override string GetName() 
    {
        return "PlayerState";
    }

    public void SaveState(PlayerState state)
    {
        // PlayerState dump
        var newState = state.Dump();
        // The three values are written together, so a stored state always comes with the version
        // that produced it.
        SetDataValue("state", newState);
        // Format version 3, the same number PlayerStateSyncData uses for cloud copies.
        SetDataValue("state_version", 3);
        SetDataValue("app_version", Application.version);
    }

    public Dictionary<string, object> LoadState()
    {
        // Passes null as the default when nothing was saved.
        return GetDataValue<Dictionary<string, object>>("state");
    }

    public int GetStateVersion()
    {
        // Returns 0 when no version was saved.
        return GetDataValue("state_version", 0);
    }

    public string GetAppVersion()
    {
        return GetDataValue("app_version", (string)null);
    }
}
