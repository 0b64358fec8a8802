using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI image of a player's profile picture. A player without a picture URL gets defaultSprite.
/// </summary>
public class EvledorProfileImage : MonoBehaviour {
	[SerializeField] Image image;
	[SerializeField] Sprite defaultSprite;

	/// <summary>
	/// Shows defaultSprite until a picture for url is at hand; this plain build draws nothing, so
	/// no picture is fetched. useCache lets a picture already fetched for the same URL be reused.
	/// </summary>
	public void SetImage(string url, bool useCache = false) {
		image.sprite = defaultSprite;
	}
}
