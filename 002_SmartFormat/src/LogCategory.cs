/// <summary>
/// 로그 액션.
/// 가급적 ASP 서버에 등록되는 LogAction, AdminLogAction과 대응되도록 구성할게.
/// </summary>
public static class LogAdAction {
    /// <summary>
    /// 보상형 광고 시작.
    /// </summary>
    public const string REWARD_AD_START = "reward_ad_start";

    /// <summary>
    /// 보상형 광고 - Rewarded 상태 됨.
    /// </summary>
    public const string REWARD_AD_REWARDED = "reward_rewarded";

    /// <summary>
    /// 보상형 광고 실패.
    /// </summary>
    public const string REWARD_AD_FAILED = "reward_failed";
}

/// <summary>
/// 로그 액션.
/// 가급적 ASP 서버에 등록되는 LogAction, AdminLogAction과 대응되도록 구성할게.
/// </summary>
public static class LogAppAction {
    /// <summary>
    /// App lifecycle actions. Like every LogXxxAction class here, it lines up by name with one
    /// LogCategory constant, here APP_ACTION.
    /// </summary>
    public const string START = "start";
    public const string RESUME = "resume";
    public const string PAUSE = "pause";
    public const string QUIT = "quit";
    public const string ERROR = "error";
}

/// <summary>
/// 로그 카테고리.
/// 가급적 ASP 서버에 등록되는 LogCategory, AdminLogCategory와 대응되도록 구성할게.
/// </summary>
public static class LogCategory {
    /// <summary>
    /// Being const, these strings are copied into each caller at compile time, so another assembly
    /// keeps the old value until it is rebuilt. Action values repeat across sets: "buy" is in both
    /// LogItemAction and LogPurchaseAction, so an action is unambiguous only together with its
    /// category.
    /// </summary>
    public const string APP_ACTION       = "app"     ;
    /// <summary>
    /// Ad action values do not share one prefix: "reward_ad_start", but then "reward_rewarded" and
    /// "reward_failed". Match on the exact strings.
    /// </summary>
    public const string AD_ACTION        = "ad"      ;
    public const string SOCIAL_ACTION    = "social"  ;
    public const string UI_ACTION        = "ui"      ;
    /// <summary>
    /// Scene action values "load" and "loaded" differ only by a suffix, so a substring match on
    /// "load" catches both.
    /// </summary>
    public const string SCENE_ACTION     = "scene"   ;
    public const string ITEM_ACTION      = "item"    ;
    public const string GAME_ACTION      = "game"    ;
    /// <summary>
    /// Purchase values do not always echo their constant names. BUY_FAILURE is "buy_failed", while
    /// INITIALIZE_FAILURE is "initialize_failure".
    /// </summary>
    public const string PURCHASE_ACTION  = "purchase";
}

/// <summary>
/// 로그 액션.
/// 가급적 ASP 서버에 등록되는 LogAction, AdminLogAction과 대응되도록 구성할게.
/// </summary>
public static class LogGameAction {
    /// <summary>
    /// 스테이지를 시작함.
    /// </summary>
    public const string START_GAME = "start_game";

    /// <summary>
    /// 스테이지를 끝냄.
    /// 파라미터는 success.
    /// </summary>
    public const string END_GAME = "end_game";

    /// <summary>
    /// 페이즈 시작.
    /// 파라미터는 phase_name.
    /// </summary>
    public const string START_PHASE = "start_phase";

    /// <summary>
    /// 페이즈 종료.
    /// 파라미터는 phase_name.
    /// </summary>
    public const string END_PHASE = "end_phase";

    /// <summary>
    /// 처음부터 재시도함.
    /// 파라미터는 phase_name.
    /// </summary>
    public const string RETRY_FROM_START = "retry_from_start";

    /// <summary>
    /// 체크포인트부터 재시도함.
    /// 파라미터는 phase_name.
    /// </summary>
    public const string RETRY_FROM_CHECKPOINT = "retry_from_checkpoint";

    /// <summary>
    /// 결과 창에서 다시 하기를 선택함.
    /// </summary>
    public const string RESTART_FROM_RESULT = "restart_from_result";

    /// <summary>
    /// 게임을 종료함.
    /// 파라미터는 phase_name.
    /// </summary>
    public const string QUIT_GAME = "quit_game";

    /// <summary>
    /// 결과 창에서 월드맵을 선택함.
    /// </summary>
    public const string GO_WORLD_MAP_FROM_RESULT = "go_world_map_from_result";

    /// <summary>
    /// 엘리를 구출함.
    /// </summary>
    public const string RESCUE_ELLIE = "rescue_ellie";

    /// <summary>
    /// 체크포인트 획득.
    /// 파라미터는 index.
    /// </summary>
    public const string GET_CHECKPOINT = "get_checkpoint";

    /// <summary>
    /// 체크포인트 비활성화 획득.
    /// 파라미터는 index.
    /// </summary>
    public const string GET_DEACTIVATED_CHECKPOINT = "get_deactivated_checkpoint";
}

/// <summary>
/// 로그 액션.
/// 가급적 ASP 서버에 등록되는 LogAction, AdminLogAction과 대응되도록 구성할게.
/// </summary>
public static class LogItemAction {
    /// <summary>
    /// 상점에서 아이템 아이디를 사용해 수량만큼을 구매했다.
    /// 메일에서 메일 아이디를 사용해 보상 아이템으로 수량만큼을 받았다.
    /// </summary>
    public const string BUY = "buy";

    /// <summary>
    /// 상점에서 아이템 아이디를 사용해 수량만큼을 구매했다.
    /// 마스코트셋 1개를 구매한 것으로 처리함.
    /// </summary>
    public const string BUY_MASCOT = "buy_mascot";

    /// <summary>
    /// 뽑기 머신에서 (+ 100% 큐브 구매) 1회의 추첨을 진행했다.
    /// 보상으로 받은 아이템 아이디를 사용해 수량만큼을 구했다. 
    /// </summary>
    public const string PRIZE_MACHINE = "prize_machine";

    /// <summary>
    /// 보상으로 받은 아이템 아이디를 사용해 수량만큼을 구했다.
    /// </summary>
    public const string FREE_GIFT_CUBE = "free_gift_cube";

    /// <summary>
    /// 맵 오브젝트를 완성했을 때 보상으로 받은 아이템 아이디를 사용해 수량만큼을 구했다.
    /// </summary>
    public const string SET_COMPLETE = "set_complete";

    /// <summary>
    /// 페이즈를 완료했을 때 보상으로 지급된 큐브를 기록.
    /// </summary>
    public const string REWARD_CUBE = "reward_cube";

    /// <summary>
    /// 페이즈를 완료했을 때 보상으로 지급된 보석을 기록.
    /// </summary>
    public const string REWARD_JEWEL = "reward_jewel";

    /// <summary>
    /// 페이즈를 완료했을 때 최초 클리어 보상으로 지급된 큐브를 기록.
    /// </summary>
    public const string FIRST_CLEAR_BONUS_CUBE = "first_clear_bonus_cube";

    /// <summary>
    /// 페이즈를 완료했을 때 종으로 등급 보상으로 지급된 큐브를 기록.
    /// </summary>
    public const string CUBE_LEVEL_BONUS_CUBE = "cube_level_bonus_cube";

    /// <summary>
    /// 페이즈를 완료했을 때 종으로 등급 완료 보상으로 지급된 큐브를 기록.
    /// </summary>
    public const string CUBE_LEVEL_ALL_CLEAR_BONUS_CUBE = "cube_level_all_clear_bonus_cube";

    /// <summary>
    /// 아이템을 소모함.
    /// </summary>
    public const string CONSUME = "consume";
}

/// <summary>
/// 로그 액션.
/// 가급적 ASP 서버에 등록되는 LogAction, AdminLogAction과 대응되도록 구성할게.
/// </summary>
public static class LogPurchaseAction {
    /// <summary>
    /// 인앱 빌링 초기화를 시작함.
    /// </summary>
    public const string INITIALIZE = "initialize";

    /// <summary>
    /// 인앱 빌링 초기화에 성공함.
    /// </summary>
    public const string INITIALIZE_SUCCESS = "initialize_success";

    /// <summary>
    /// 인앱 빌링 초기화에 실패함.
    /// </summary>
    public const string INITIALIZE_FAILURE = "initialize_failure";

    /// <summary>
    /// 인앱 빌링 구매를 시도함.
    /// </summary>
    public const string BUY = "buy";

    /// <summary>
    /// 인앱 빌링 구매를 취소함.
    /// </summary>
    public const string BUY_CANCELLED = "buy_cancelled";

    /// <summary>
    /// 인앱 빌링 구매를 성공함.
    /// </summary>
    public const string BUY_SUCCESS = "buy_success";

    /// <summary>
    /// 인앱 빌링 구매를 서버에서 실패함.
    /// 영수증 대조 작업에 실패했다는 것. 
    /// </summary>
    public const string BUY_FAILURE = "buy_failed";

    /// <summary>
    /// 인앱 빌링 구매를 시도하지만 서버에서 프로덕트를 미리 검증해서 선택한 프로덕트가 없다고 거부함.
    /// </summary>
    public const string BUY_UNAVAILABLE = "buy_unavailable";
}

/// <summary>
/// 로그 액션.
/// 가급적 ASP 서버에 등록되는 LogAction, AdminLogAction과 대응되도록 구성할게.
/// </summary>
public static class LogSceneAction {
    /// <summary>
    /// 씬을 불러옴.
    /// 파라미터는 씬 이름.
    /// </summary>
    public const string LOAD = "load";

    /// <summary>
    /// 씬을 불러옴이 끝남.
    /// 파라미터는 씬 이름.
    /// </summary>
    public const string LOADED = "loaded";
}

/// <summary>
/// 로그 액션.
/// 가급적 ASP 서버에 등록되는 LogAction, AdminLogAction과 대응되도록 구성할게.
/// </summary>
public static class LogSocialAction {
    /// <summary>
    /// Social actions, paired by name with SOCIAL_ACTION. Only the value strings, not the constant
    /// names, end up in a log.
    /// </summary>
    public const string LOGIN = "login";
    public const string LOGOUT = "logout";
}

/// <summary>
/// 로그 액션.
/// 가급적 ASP 서버에 등록되는 LogAction, AdminLogAction과 대응되도록 구성할게.
/// </summary>
public static class LogUiAction {
    /// <summary>
    /// 일반 버튼을 누르는 경우.
    /// </summary>
    public const string PRESS_BUTTON = "press_button";

    /// <summary>
    /// 레벨에 배치된 버튼류를 누르는 경우.
    /// </summary>
    public const string CLICK_LEVEL_OBJECT = "click_level_object";

    /// <summary>
    /// 팝업 창을 띄우는 경우.
    /// </summary>
    public const string OPEN_POPUP = "open_popup";

    /// <summary>
    /// 팝업 창을 닫는 경우.
    /// </summary>
    public const string CLOSE_POPUP = "close_popup";
}
