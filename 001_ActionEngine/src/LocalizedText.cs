/*
 * Adapts TextMesh, PTextMesh and UI Text behind one size, text and font interface, and
 * LocalizedText drives whichever of these sits on its GameObject. On Awake it picks the first
 * component present, records its starting size, applies the localized text and font preset, then
 * reapplies both on each locale update until destroyed. Font sizes are always derived from the
 * recorded starting size, so repeated locale changes never compound the scaling.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class LocalizedTextComponentBase {
    public abstract float GetSize();
    public abstract void SetSize(float size);
    public abstract void SetText(string text);
    public abstract void SetFont(Font font);
}

public sealed class LocalizedTextMeshComponent : LocalizedTextComponentBase {
    private TextMesh textMesh_;

    public LocalizedTextMeshComponent(TextMesh textMesh) {
        textMesh_ = textMesh;
    }

    public override float GetSize() {
        return textMesh_.fontSize;
    }

    public override void SetSize(float size) {
        // TextMesh sizes are integers, so the computed size is truncated, and 13.8 becomes 13.
        textMesh_.fontSize = (int)size;
    }

    public override void SetText(string text) {
        textMesh_.text = text;
    }

    public override void SetFont(Font font) {
        textMesh_.font = font;
    }
}

public sealed class LocalizedPTextMeshComponent : LocalizedTextComponentBase {
    private PTextMesh pTextMesh_;

    public LocalizedPTextMeshComponent(PTextMesh pTextMesh) {
        pTextMesh_ = pTextMesh;
    }

    public override float GetSize() {
        return pTextMesh_.CharacterSize;
    }

    public override void SetSize(float size) {
        // PTextMesh takes the float CharacterSize directly, with no truncation.
        pTextMesh_.CharacterSize = size;
    }

    public override void SetText(string text) {
        pTextMesh_.Text = text;
    }

    public override void SetFont(Font font) {
        pTextMesh_.Font = font;
    }
}

public sealed class LocalizedTextComponent : LocalizedTextComponentBase {
    private Text text_;

    public LocalizedTextComponent(Text text) {
        text_ = text;
    }

    public override float GetSize() {
        return text_.fontSize;
    }

    public override void SetSize(float size) {
        // UI Text sizes are integers, so fractional sizes are truncated.
        text_.fontSize = (int)size;
    }

    public override void SetText(string text) {
        text_.text = text;
    }

    public override void SetFont(Font font) {
        text_.font = font;
    }
}

public sealed class LocalizedText : MonoBehaviour {
	[SerializeField]
	string textId = string.Empty;

	[SerializeField]
	string fontPreset = string.Empty;

	// 지역화 추가 전 원본 폰트
	float initialFontSize_;

    // TextMesh
    LocalizedTextComponentBase textComponent_;
	
	void Awake() {
		// Components are checked in this order, so an object carrying both a TextMesh and a Text
		// is driven through its TextMesh.
		if (GetComponent<TextMesh>() != null) {
			textComponent_ = new LocalizedTextMeshComponent(GetComponent<TextMesh>());
		} else if (GetComponent<PTextMesh>() != null) {
			textComponent_ = new LocalizedPTextMeshComponent(GetComponent<PTextMesh>());
		} else if (GetComponent<Text>() != null) {
			textComponent_ = new LocalizedTextComponent(GetComponent<Text>());
		}

        // The size is captured once, before any preset is applied. ApplyFont always scales from
        // this value, not from the current size.
        initialFontSize_ = textComponent_.GetSize();

		ApplyAll();

		WatchLocale();
	}

	void OnDestroy() {
		UnwatchLocale();
	}

	void WatchLocale() {
		Locale.Instance.OnLocaleUpdate -= ApplyAll;
		Locale.Instance.OnLocaleUpdate += ApplyAll;
	}

	void UnwatchLocale() {
		Locale.Instance.OnLocaleUpdate -= ApplyAll;
	}

	void ApplyAll() {
		if (textComponent_ == null) {
			return;
		}

		ApplyText();
		ApplyFont();
	}

	void ApplyText() {
		// An empty or null text id leaves the existing text untouched, while the font preset is
		// still applied.
		if (textId == null || textId.Length == 0) {
			return;
		}

		var localeText = Locale.Text(textId);
		textComponent_.SetText(localeText);
	}

	void ApplyFont() {
		// When no preset is found, both the font and the size are left as they are.
		var fontPre = Locale.FontPreset(fontPreset);
		if (fontPre == null) {
			return;
		}

		// 폰트 크기 지역화 및 폰트 크기 수정
		float fontSize = initialFontSize_ * fontPre.sizeRatio + fontPre.sizeDelta;
		// The size is the starting size times sizeRatio plus sizeDelta, so a start of 20 with
		// ratio 0.9 and delta 2 gives 20.
		textComponent_.SetSize(fontSize);
		textComponent_.SetFont(fontPre.font);
	}
}
