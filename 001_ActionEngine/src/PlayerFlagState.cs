/// <summary>
/// 플래그 정보
/// (깃발 신호등을 기억합니다)
/// 그냥 이벤트로 발생하고 말아도 이전 일 트랙킹할 게
/// 별로 없어서 저장으로 정리해둡니다.
/// LastXXX 정보와 혼동주의
/// </summary>
public sealed class PlayerFlagState : Record
{
    public bool worldIntroHasPlayed;
    public bool cubeLevelUnlockedPlayed;

    /// <summary>
    /// 보스가 마지막으로 등장했던 레벨
    /// 나중에 보스가 여러명 등장할 경우 보스표시 플래그명을 다르게 해서 저장 형태를 바꾸는 게 옳습니다.
    /// </summary>
    public int lastBossAppearLevel;

    /// <summary>
    /// 보스가 마지막으로 사라졌던 레벨
    /// 나중에 보스가 여러명 등장할 경우 보스표시 플래그명을 다르게 해서 저장 형태를 바꾸는 게 옳습니다.
    /// </summary>
    public int lastBossDieLevel;

    /// <summary>
    /// 레벨의 콤보완성 축하 이미지가 출력되는 방식이 예전에는 프레임수에 의존하는 방식이어서 (아예 호출되지 않거나 딜레이 될수 있는 문제 발생
    /// 월드 레벨 번호 기준으로 중복 호출 여부를 조사해서 중복 출력을 방해합니다.
    /// 잊지말자! 씬 로딩 완료후 출력하자고 박고 블락 게임오브젝트 로딩후 스탬프 이벤트 발송하고 업데이트에서 처리하면 보장 못함
    /// 월드 레벨 단위는 3월드 부터 생각해야 함.
    /// </summary>
    public int lastAllClearCongratsLevel;

    public int userFeedbackState;
    /// <summary>
    /// Starts at world 1 rather than 0 for a fresh state.
    /// </summary>
    public int lastAppearWorld = 1;

    public bool boughtPremium;

    /// <summary>
    /// 하드모드가 활성화 되면 이벤트를 발생시키기 위한 트리거 변수 입니다.
    /// </summary>
    public bool hardModeUnlockedHasPlayed;
    /// <summary>
    /// 하드모드 로직이 새로 생겨서 해보지 않은 사용자도 대응할 수 있도록 create 대신 여기로 이동되었다.
    /// </summary>
    public bool hardModeChecked;
}
