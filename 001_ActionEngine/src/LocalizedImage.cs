/*
 * Sets the sibling Image to the kr sprite under Korean and to the en sprite otherwise. It does
 * this once in Awake and again on every locale update until destroyed.
 */
using UnityEngine;
using UnityEngine.UI;


// iOS 전용입니다
// Android 전용에서는 사용하지 마세요
[RequireComponent(typeof(Image))]
public class LocalizedImage : MonoBehaviour {
	public Sprite en;
	public Sprite kr;

	private Image image_;

	void Awake() {
		image_ = GetComponent<Image>();

		UpdateSprite();

		// Removing the handler before adding it leaves exactly one subscription, even if one
		// already existed.
		Locale.Instance.OnLocaleUpdate -= UpdateSprite;
		Locale.Instance.OnLocaleUpdate += UpdateSprite;
	}

	void OnDestroy() {
		Locale.Instance.OnLocaleUpdate -= UpdateSprite;
	}

	void UpdateSprite() {
		var lang = Locale.Instance.GetLang();

		switch(lang) {
		case LocaleLang.LANG_KOREAN:
			image_.sprite = kr;
			break;
		default:
			image_.sprite = en;
			break;
		}
	}
}
