/*
 * Result of one level run: ID, stars, time, score, cubes and challenge flags.
 */
using UnityEngine;

public struct PlayerGameResult
{
    public LevelId levelId;
    public int stars; /// 1 ~ 3
    public float time;
    public int score;
    public int cube;

    /// 도전 여부 또한 저장
    public LevelChallengeState challengeStates;
}
