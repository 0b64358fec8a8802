using UnityEngine;

/// <summary>
/// Flip that slides the RectTransform between hiddenPosition and shownPosition.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class EvledorAnchoredPositionFlip : EvledorFlipBase {
	public Vector2 shownPosition;
	public Vector2 hiddenPosition;



	protected override void ApplyFlip(float value) {
		var rectTransform = GetComponent<RectTransform>();
		if (rectTransform == null)
			return;

		rectTransform.anchoredPosition = Vector2.Lerp(hiddenPosition, shownPosition, value);
	}
}
