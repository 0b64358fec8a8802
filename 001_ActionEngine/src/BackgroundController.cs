/*
 * Cross-fades the per-world background children as the world scroller moves. Start gives child i
 * the scroll position and world object of world i + 1, subscribes to the scroller's scroll event
 * and runs one update right away. Each update treats the current world's background as the front
 * and the next world's as the back. Only those two stay active, and the front fades out while the
 * back fades in as the remaining distance to the next world shrinks.
 */
using UnityEngine;

public class BackgroundController : MonoBehaviour {
	// Member
	//........................
	private WorldBackground[] worldBackgrounds_;
	private World3DScene scene_;
	private WorldScroller scroller_;
	
	// Shortcut
	//........................
	public float transitionRange = 35f;
	public float bufferDistance = 20f;
	
	// Unity event
	//........................
	void Start() {
		scene_ = World3DScene.Instance;
		scroller_ = scene_.Scroller;
		worldBackgrounds_ = GetComponentsInChildren<WorldBackground>(true);
		for (int i = 0; i < worldBackgrounds_.Length; ++i) {
			worldBackgrounds_[i].SetWorldPosition(scene_.Scroller.GetWorldScrollPosition(i + 1));
			worldBackgrounds_[i].SetWorldObject(scene_.GetWorldObject(i + 1));
		}
		scroller_.OnWorldScroll += UpdateBackgrounds;
		
		UpdateBackgrounds();
	}
	
	// Function
	//........................
	private void UpdateBackgrounds() {
		var current = scroller_.CurrentWorldIndex;
		var distance = scroller_.LeftDistanceUntilNext - bufferDistance;
		
		int lastIdx = worldBackgrounds_.Length - 1;
		int frontIdx = current - 1;
		int backIdx = current;
		// Opacity goes from 0 to 1 while the distance left drops from bufferDistance +
		// transitionRange to bufferDistance. With the defaults, 55 left gives (35 - 35) / 35 = 0,
		// 37.5 left gives 0.5, and 20 or less gives 1. Since child i holds world i + 1, index
		// current - 1 is the current world and index current is the next.
		UpdateBackgrounds(frontIdx, backIdx, Mathf.Clamp01((transitionRange - distance) / transitionRange));
	}
	
	private void UpdateBackgrounds(int frontIndex, int backIndex, float opacity) {
		// 월드 가져오기
		WorldBackground frontWorld = worldBackgrounds_.GetValue(frontIndex, null);
		WorldBackground backWorld = worldBackgrounds_.GetValue(backIndex, null);
		// When neither index yields a background, for example past the last world, the last
		// background is shown alone as the front.
		if (frontWorld == null && backWorld == null) frontWorld = worldBackgrounds_.Last();
		
		ToggleBackgrounds(frontWorld, backWorld);
		
		// 불투명도 강제로 조정
		if (frontWorld == null) opacity = 1f;
		// Without a back, opacity 0 keeps the front fully opaque, because the front gets 1 -
		// opacity. The line above likewise makes a lone back fully opaque.
		if (backWorld == null) opacity = 0f;
		
		// 각 월드 보정
		if (frontWorld != null) {
			SendToForeground(frontWorld);
			SetAlpha(frontWorld, 1f - opacity, false);
		}
		
		if (backWorld != null) {
			SendToBackground(backWorld);
			SetAlpha(backWorld, opacity, true);
		}
	}
	
	private void ToggleBackgrounds(WorldBackground a, WorldBackground b) {
		for (int i = 0; i < worldBackgrounds_.Length; ++i) {
			var wb = worldBackgrounds_[i];
			if (wb != a && wb != b) wb.gameObject.SetActive(false);
			else wb.gameObject.SetActive(true);
		}
	}
	
	private void SendToBackground(WorldBackground bg) {
		// The small z offset keeps the back drawn behind the front at the same x and y.
		bg.transform.localPosition = new Vector3(0f, 0f, 0.01f);
	}
	
	private void SendToForeground(WorldBackground bg) {
		bg.transform.localPosition = new Vector3(0f, 0f, 0f);
	}
	
	private void SetAlpha(WorldBackground bg, float alpha, bool isBack) {
		// The decoration alpha leads the main alpha. The back's decoration stays 0 until alpha
		// 0.5, then rises as 4(a - 0.5)², so 0.75 gives 0.25. The front's decoration stays 1 above
		// 0.5, then falls as 4a², so 0.25 gives 0.25.
		float decoAlpha = 0f;
		if (isBack) {
			if (alpha < 0.5f) decoAlpha = 0f;
			else decoAlpha = (alpha - 0.5f) * (alpha - 0.5f) * 4f;
			
		} else if (!isBack) {
			if (alpha >= 0.5f) decoAlpha = 1f;
			else decoAlpha = (alpha) * (alpha) * 4f;
		}
		
		bg.SetAlpha(alpha);
		bg.SetDecoAlpha(decoAlpha);
		bg.gameObject.SetActive(alpha > 0f);
	}
}
