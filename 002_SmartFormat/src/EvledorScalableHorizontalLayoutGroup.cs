using UnityEngine;

/// <summary>
/// Lays its active children out in a centered row, Spacing apart, measuring each child with its
/// scale, so scaled children do not overlap.
/// </summary>
public class EvledorScalableHorizontalLayoutGroup : MonoBehaviour {
	[SerializeField] float spacing = 0f;



	public float Spacing {
		get { return spacing; }
		set {
			spacing = value;
			Relayout();
		}
	}



	void LateUpdate() {
		// Children may be shown, hidden or scaled after Spacing is set, so the row is laid out
		// again every frame.
		Relayout();
	}

	void Relayout() {
		float total = 0f;
		int count = 0;
		for (int i = 0; i < transform.childCount; i++) {
			var child = transform.GetChild(i);
			if (!child.gameObject.activeSelf)
				continue;

			total += WidthOf(child);
			count++;
		}

		if (count == 0)
			return;

		total += spacing * (count - 1);

		float x = -total * 0.5f;
		for (int i = 0; i < transform.childCount; i++) {
			var child = transform.GetChild(i);
			if (!child.gameObject.activeSelf)
				continue;

			float width = WidthOf(child);
			var pos = child.localPosition;
			pos.x = x + width * 0.5f;
			child.localPosition = pos;
			x += width + spacing;
		}
	}

	static float WidthOf(Transform child) {
		var rectTransform = child as RectTransform;
		float width = rectTransform != null ? rectTransform.rect.width : 0f;
		return width * child.localScale.x;
	}
}
