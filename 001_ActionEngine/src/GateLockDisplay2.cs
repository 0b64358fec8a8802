/*
 * Draws one lock slot of a gate: a locked or unlocked background and, when unlocked, either a key
 * sprite for time or jewel or a friend's profile picture. The friend id is kept so the picture can
 * be reloaded whenever the gaming bridge reports an auth change, a subscription held only while
 * enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public sealed class GateLockDisplay2 : MonoBehaviour
{
	[SerializeField] Image backgroundImage;
	[SerializeField, Header("Unlocked")] GameObject unlockedGroup;
	[SerializeField] Image keyImage;
	[SerializeField] EvledorProfileImage profileImage;
	
	
	[SerializeField,  Header("Resources")] Sprite lockBgSpr;
	[SerializeField] Sprite unlockBgSpr;
	[SerializeField] Sprite timeSpr;
	[SerializeField] Sprite jewelSpr;

	SocialGaming.IGamingBridge gamingBridge_;

	string lastFriendId_;

	void Awake()
	{
		gamingBridge_ = Backpack.Locator.Resolve<SocialGaming.IGamingBridge>();
	}

	void OnEnable()
	{
		gamingBridge_.OnAuthStatusChanged += UpdateProfile;
	}
	void OnDisable()
	{
		gamingBridge_.OnAuthStatusChanged -= UpdateProfile;
	}

	public void UpdateDisplay(GateLockerProgress progress, string friendId)
	{
		// Every progress other than CLOSED counts as unlocked.
		bool unlocked = progress != GateLockerProgress.CLOSED;

		backgroundImage.sprite = unlocked ? unlockBgSpr : lockBgSpr;

		unlockedGroup.SetActive(unlocked);

		// A locked slot leaves lastFriendId_ as it was; its picture sits in the hidden unlocked
		// group.
		if (!unlocked) {
			return;
		}


		bool isFriendLocker = progress == GateLockerProgress.SOCIAL;
		keyImage.gameObject.SetActive(!isFriendLocker);
		profileImage.gameObject.SetActive(isFriendLocker);

		if (isFriendLocker) {
			lastFriendId_ = friendId;
			UpdateProfile();
		} else {
			lastFriendId_ = null;
			// Any unlocked, non-social progress other than JEWEL shows the time sprite.
			keyImage.sprite = progress ==
				GateLockerProgress.JEWEL ? jewelSpr : timeSpr;
		}
	}

	void UpdateProfile()
	{
		// Without a friend id or without authorization the picture is cleared.
		if (lastFriendId_ == null || !gamingBridge_.IsAuthorized()) {
			profileImage.SetImage(null, true);
			return;
		}

		profileImage.SetImage(gamingBridge_.GetProfilePictureUrl(lastFriendId_), true);
	}

}
