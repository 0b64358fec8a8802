/*
 * Extra boss-mode state: boss and player health, and map names.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class BossModeState : PlayModeExtraStateBase
{
    public int bossHealth;
    public int playerHealth;
    public List<string> availableMaps;
}
