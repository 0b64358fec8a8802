/*
 * Holds the fixed store product id strings and builds refill product ids from a refill id and a
 * purchase count.
 */
using UnityEngine;


public static class GameProductIds {

	// 하트 충전
	public const string HEART_1 = "heart_1";

	// 쿠키 박스 해금
	public const string GATE_KEY = "gate_key";

	// 인앱 결제 스핀
	public const string MASCOT_SPIN = "mascot_spin";

	// 인앱 결제 보상 증정팝업
	public const string MASCOT_DEFAULT = "mascot_default";

	// 체크포인트 리트라이
	public const string CHECKPOINT_RETRY = "checkpoint_retry";


	// 리필
	public static string GetRefillProductId(string refillId, int refillCount) {
		// The count is capped at 6, so refillId "a" with count 9 gives "refill_a_6", the same id
		// as count 6.
		int purchasedRefillCount = Mathf.Min(refillCount, 6);
		return string.Format("refill_{0}_{1}", refillId, purchasedRefillCount);
	}
}
