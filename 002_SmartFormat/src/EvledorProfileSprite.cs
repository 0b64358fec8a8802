using UnityEngine;

/// <summary>
/// World-space profile picture of a player, drawn by the SpriteRenderer on the same object. A
/// player without a picture URL gets defaultSprite.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class EvledorProfileSprite : MonoBehaviour {
	[SerializeField] Sprite defaultSprite;
	string url_;

	/// <summary>
	/// Shows defaultSprite until ProfileSpriteManager has the picture at url, and keeps it if the
	/// picture can't be had. useCache lets a picture already loaded for the same URL be reused.
	/// </summary>
	public void SetImage(string url, bool useCache = false) {
		url_ = url;
		GetComponent<SpriteRenderer>().sprite = defaultSprite;
		if (string.IsNullOrEmpty(url))
			return;
		Backpack.Locator.Resolve<ProfileSpriteManager>().Load(url, useCache, sprite => {
			// Only the last URL asked for, and only while this object is there.
			if (this != null && url_ == url)
				GetComponent<SpriteRenderer>().sprite = sprite;
		});
	}
}
