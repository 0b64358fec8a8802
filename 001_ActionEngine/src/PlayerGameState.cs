using System;

/// <summary>
/// 게임 진행 상태 유저DB 소유
/// </summary>
public sealed class PlayerGameState : Record
{
    public enum CubeLevelStateEnum
    {
        NOT_READY = 0,
        IN_PROGRESS = 1,
        WAITING = 2,
        COMPLETE = 3,
    }

    //
    // 필드
    //
    public DateTime? cubeLevelStartTime;
    public DateTime? cubeLevelNextGenTime;
    public int stayLevel;
    public bool playingTutorial;
    public int[] cubeLevels = new int[0];
    public int[] clearedCubeLevels = new int[0];


    //
    // 공용 프로퍼티
    //
    /// <summary>
    /// 큐브 레벨 진행 상태를 판단합니다.
    /// </summary>
    public CubeLevelStateEnum CubeLevelState
    {
        get
        {
            // No start time and no next-generation time means cube levels have never been set up.
            if (cubeLevelStartTime.HasValue == false && cubeLevelNextGenTime.HasValue == false)
                return CubeLevelStateEnum.NOT_READY;

            // Complete only when there is at least one cube level and the cleared list is the same
            // length, which relies on no duplicate clears.
            if (cubeLevels.Length > 0 && cubeLevels.Length == clearedCubeLevels.Length)
                return CubeLevelStateEnum.COMPLETE;

            // .Value is reached only when cubeLevels is empty; with a start time but no next time
            // that would throw.
            if (cubeLevels.Length == 0 && cubeLevelNextGenTime.Value >= PlayerStateManager.UtcNow)
                return CubeLevelStateEnum.WAITING;

            return CubeLevelStateEnum.IN_PROGRESS;
        }
    }

    /// <summary>
    /// 큐브 레벨 목록에 있는 레벨만 클리어 목록에 추가합니다.
    /// </summary>
    public void AddClearedCubeLevel(int level)
    {
        // Levels that are not in the cube list are ignored, and a level already in the cleared
        // list is not added again.
        if (ArrayExtensions.IndexOf(cubeLevels, level) < 0 || ArrayExtensions.IndexOf(clearedCubeLevels, level) >= 0)
            return;

        clearedCubeLevels = ArrayExtensions.Add(clearedCubeLevels, level);
    }
}
