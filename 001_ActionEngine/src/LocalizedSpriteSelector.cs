/*
 * Sets the sibling SpriteRenderer to the kr sprite under Korean and to the en sprite otherwise. It
 * does this once in Awake and again on every locale update until destroyed.
 */
using UnityEngine;

// iOS 전용 (Android 전용 사용 금지)
[RequireComponent(typeof(SpriteRenderer))]
public class LocalizedSpriteSelector : MonoBehaviour {
	public Sprite en;
	public Sprite kr;

	private SpriteRenderer cRenderer_;

	void Awake() {
		cRenderer_ = GetComponent<SpriteRenderer>();

		UpdateSprite();

		Locale.Instance.OnLocaleUpdate -= UpdateSprite;
		Locale.Instance.OnLocaleUpdate += UpdateSprite;
	}

	void OnDestroy() {
		Locale.Instance.OnLocaleUpdate -= UpdateSprite;
	}

	void UpdateSprite() {
		var lang = Locale.Instance.GetLang();

		// Only Korean selects kr, and every other language falls back to en.
		switch(lang) {
		case LocaleLang.LANG_KOREAN:
			cRenderer_.sprite = kr;
			break;
		default:
			cRenderer_.sprite = en;
			break;
		}
	}
}
