/*
 * Shows a friend's profile picture on a sprite, getting the URL from the gaming bridge. Every half
 * second while enabled, and only when the sprite is visible, it reloads the image if the friend id
 * differs from the last one rendered.
 */
using UnityEngine;
using System.Collections;

public sealed class FriendPin : MonoBehaviour
{
	[SerializeField] EvledorProfileSprite remoteSprite;


	string friendId_;
	string renderedFriendId_ = null;

	SocialGaming.IGamingBridge gamingBridge_;

	SpriteRenderer sprRenderer_;

	void Awake()
	{
		gamingBridge_ = Backpack.Locator.Resolve<SocialGaming.IGamingBridge>();
		sprRenderer_ = remoteSprite.GetComponent<SpriteRenderer>();
	}

	void OnEnable()
	{
		StartCoroutine(UpdateRender());
	}

	IEnumerator UpdateRender()
	{
		while (true) {
			yield return new WaitForSeconds(0.5f);
			bool isVisible = sprRenderer_.isVisible;
			if (isVisible) {
				RenderImage();
			}
		}
	}

	void RenderImage()
	{
		// Both ids start null, so nothing is requested until an id is set; an unchanged id is
		// skipped.
		if (renderedFriendId_ == friendId_) {
			return;
		}

		if (friendId_ == null) {
			remoteSprite.SetImage(null, true);
		} else {
			remoteSprite.SetImage(gamingBridge_.GetProfilePictureUrl(friendId_), true);
		}
		renderedFriendId_ = friendId_;
	}

	public void SetFriendId(string friendId)
	{
		friendId_ = friendId;
	}

}
