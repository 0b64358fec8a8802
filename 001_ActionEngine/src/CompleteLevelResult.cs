/*
 * Level completion result that carries only the bonus cube count.
 */
using UnityEngine;

public struct CompleteLevelResult
{
    public int bonusCube;
}
