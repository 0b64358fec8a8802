/*
 * Describes the boss play mode and supplies its localized mission text.
 */
using UnityEngine;

public sealed class BossModeInfo : PlayModeInfoBase
{
    public BossModeInfo() : base(PlayMode.BOSS_MODE)
    {
    }

    public override string GetLocalizedMissionText()
    {
        return Locale.Text("play_mode_info.boss_mode_mission");
    }
}
