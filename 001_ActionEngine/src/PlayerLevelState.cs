/// <summary>
/// 레벨 상태
/// </summary>
public sealed class PlayerLevelState : Record
{
    //
    // 상수
    //
    public const int MAX_CHALLENGE_STATES = 2;
    public const int MAX_STAR_COUNT = 3;

    //
    // 필드
    //
    public string category;
    public int level;
    public LevelProgress progress;

    /// <summary>
    /// 레벨 내 수집한 별 수입니다. 
    /// </summary>
    public int collectedStars;
    public int bestScore;
    public int playCount;
    public bool[] challengeStates = new bool[MAX_CHALLENGE_STATES];

    //
    // IO: 별 표시 관련
    //
    /// <summary>
    /// 레벨이 열렸거나 완료된 상태인지 반납합니다.
    /// </summary>
    public bool IsOpenOrCompleted { get { return (int)progress >= (int)LevelProgress.OPENED; } }
    public bool IsCompleted { get { return progress == LevelProgress.COMPLETED; } }

    /// <summary>
    /// 도전에 성공한 페이즈 수를 반납합니다.
    /// </summary>
    public int GetTrophyCount()
    {
        int count = 0;
        for (int i = 0; i < MAX_CHALLENGE_STATES; ++i)
        {
            count += (challengeStates[i] ? 1 : 0);
        }
        return count;
    }

    /// <summary>
    /// 레벨 골 이벤트가 동작했을 때
    /// 페이즈별 도전 상태를 받아옵니다.
    /// </summary>
    /// <param name="phaseIndex">0~1</param>
    public bool GetChallengeState(int phaseIndex)
    {
        // No bounds check: valid indexes are 0 to MAX_CHALLENGE_STATES-1.
        return challengeStates[phaseIndex];
    }

    /// <summary>
    /// 레벨 시작시 활성화 되는 퀘스트 상황을 갱신할 때 호출합니다.
    /// 페이지별 도전 상태를 Flags로 조합해서 반납합니다.
    /// </summary>
    public LevelChallengeState GetChallengeStates()
    {
        var states = LevelChallengeState.NONE;
        if (challengeStates[0])
            FlagUtility.Set(ref states, LevelChallengeState.FIRST_PHASE_SUCCESS);
        if (challengeStates[1])
            FlagUtility.Set(ref states, LevelChallengeState.SECOND_PHASE_SUCCESS);

        return states;
    }

    /// <summary>
    /// 레벨 골 이벤트가 동작했을 때
    /// 페이즈별 도전 상태를 갱신합니다.
    /// </summary>
    public void UpdateChallengeStates(LevelChallengeState states)
    {
        // OR keeps earlier successes, so a later failed run never clears a phase.
        challengeStates[0] |= states.IsSet(LevelChallengeState.FIRST_PHASE_SUCCESS);
        challengeStates[1] |= states.IsSet(LevelChallengeState.SECOND_PHASE_SUCCESS);
    }
}
