using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI image of a player's profile picture. A player without a picture URL gets defaultSprite.
/// </summary>
public class EvledorProfileImage : MonoBehaviour {
	[SerializeField] Image image;
	[SerializeField] Sprite defaultSprite;
	string url_;

	/// <summary>
	/// Shows defaultSprite until ProfileSpriteManager has the picture at url, and keeps it if the
	/// picture can't be had. useCache lets a picture already loaded for the same URL be reused.
	/// </summary>
	public void SetImage(string url, bool useCache = false) {
		url_ = url;
		image.sprite = defaultSprite;
		if (string.IsNullOrEmpty(url))
			return;
		Backpack.Locator.Resolve<ProfileSpriteManager>().Load(url, useCache, sprite => {
			// Only the last URL asked for, and only while this image is there.
			if (this != null && url_ == url)
				image.sprite = sprite;
		});
	}
}
