/*
 * Shows an item's sprite at native size and scales it up from zero over 0.3 seconds with an
 * OutBack ease. The label reads as name x count, and Clear blanks both.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

#pragma warning disable 0649

public class ItemDisplay : MonoBehaviour
{
	[SerializeField] private Image image;
	[SerializeField] private Transform pivot;
	[SerializeField] private Text descText;

	public void Clear() {
		image.sprite = null;
		descText.text = string.Empty;
	}

	public void Show(Sprite icon, string name, int count) {
		image.sprite = icon;
		image.SetNativeSize();

		pivot.localScale = Vector3.zero;
		pivot.DOScale(Vector3.one, 0.3f)
			 .SetEase(Ease.OutBack);
		
		descText.text = name + " x " + count;
	}
}
