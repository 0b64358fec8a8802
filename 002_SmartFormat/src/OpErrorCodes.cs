using UnityEngine;

/// <summary>
/// 오퍼레이션 메시지에서 오는 리턴코드.
/// </summary>
public struct OpErrorCodes {
	/// <summary>
	/// Zero is the int default, so a code never assigned reads as ERROR_UNKNOWN.
	/// </summary>
	public const int ERROR_UNKNOWN = 0;
	public const int ERROR_NON_PLAYABLE = 3;
	public const int ERROR_ILLEGAL_CONDITION = 6;
	public const int ERROR_NOT_ENOUGH_JEWEL = 10;
	public const int ERROR_NOT_ENOUGH_HEART = 11;
	public const int ERROR_NOT_ENOUGH_CUBE = 12;
	public const int ERROR_NOT_ENOUGH_ITEM = 13;
	/// <summary>
	/// Each _IS_FULL code is its NOT_ENOUGH_ counterpart plus 40: jewel 10 to 50, heart 11 to 51,
	/// cube 12 to 52, item 13 to 53.
	/// </summary>
	public const int ERROR_JEWEL_IS_FULL = 50;
	public const int ERROR_HEART_IS_FULL = 51;
	public const int ERROR_CUBE_IS_FULL = 52;
	public const int ERROR_ITEM_IS_FULL = 53;
	public const int ERROR_SEND_FAILED = 101;
	public const int ERROR_NO_AVAILABLE_FRIEND = 102;
	public const int PURCHASE_USER_CANCELLED = 200;
	public const int PURCHASE_FAILED = 201;
	public const int PURCHASE_EXCEED_JEWEL = 202;
	public const int PURCHASE_ALREADY_PURCHASED = 203;

	/// <summary>
	/// 클라우드 세이브 인증이 안 된 상태에서 시도함.
	/// </summary>
	public const int CLOUD_SAVE_NO_AUTH = 300;

	/// <summary>
	/// 데이터 로드에 실패함.
	/// </summary>
	public const int CLOUD_SAVE_LOAD_ERROR = 301;

	/// <summary>
	/// 데이터 세이브에 실패함.
	/// </summary>
	public const int CLOUD_SAVE_SAVE_ERROR = 302;

	/// <summary>
	/// 충돌 해소에 실패함.
	/// </summary>
	public const int CLOUD_SAVE_CONFLICT_RESOLVE_ERROR = 303;

	/// <summary>
	/// 서버에서 메시지 에러.
	/// </summary>
	public const int AUTH_ERROR = 1500;
}
