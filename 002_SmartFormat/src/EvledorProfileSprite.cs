using UnityEngine;

/// <summary>
/// World-space profile picture of a player, drawn by the SpriteRenderer on the same object. A
/// player without a picture URL gets defaultSprite.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class EvledorProfileSprite : MonoBehaviour {
	[SerializeField] Sprite defaultSprite;

	/// <summary>
	/// Shows defaultSprite until a picture for url is at hand; this plain build draws nothing, so
	/// no picture is fetched. useCache lets a picture already fetched for the same URL be reused.
	/// </summary>
	public void SetImage(string url, bool useCache = false) {
		var spriteRenderer = GetComponent<SpriteRenderer>();
		if (spriteRenderer != null)
			spriteRenderer.sprite = defaultSprite;
	}
}
