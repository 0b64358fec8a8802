/*
 * Shows one gate lock slot in one of three looks, driven by a single GateLockerProgress value.
 * CLOSED gives the locked background with the unlocked group hidden. SOCIAL gives the friend's
 * profile picture, fetched through the gaming bridge that is resolved in Awake. Any other value
 * gives a key icon: the jewel sprite for JEWEL and the time sprite otherwise.
 */
using SocialGaming;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ゲート鍵表示コンポーネント（1つの鍵表示を担当）
/// </summary>
public sealed class GateLockDisplay : MonoBehaviour
{
    [SerializeField] private Image backgroundImage;
    [SerializeField] private Sprite lockBgSpr;
    [SerializeField] private Sprite unlockBgSpr;

    [SerializeField, Header("Unlocked")] private GameObject unlockedGroup;
    [SerializeField] private Image keyImage;
    [SerializeField] private EvledorProfileImage profileImage;
    [SerializeField] private Sprite timeSpr;
    [SerializeField] private Sprite jewelSpr;

    private IGamingBridge gamingBridge_;

    private void Awake()
    {
        gamingBridge_ = Backpack.Locator.Resolve<IGamingBridge>();
    }

    public Image getBackgroundImage()
    {
        return backgroundImage;
    }

    /// <summary>
    /// 鍵の表示を更新
    /// </summary>
    /// <param name="progress">鍵の解除状態</param>
    /// <param name="friendGameId">友達のゲーム内ID</param>
    public void UpdateDisplay(GateLockerProgress progress, string friendGameId)
    {
        // Every value other than CLOSED counts as unlocked, so a new progress value added later
        // would get the unlocked background and a key icon.
        bool unlocked = progress != GateLockerProgress.CLOSED;
        backgroundImage.sprite = unlocked ? unlockBgSpr : lockBgSpr;
        unlockedGroup.SetActive(unlocked);

        if (unlocked)
        {
            // Only a SOCIAL unlock shows a profile picture. Exactly one of the key image and the
            // profile image is active at a time.
            bool genuineUnlocked = progress == GateLockerProgress.SOCIAL;
            keyImage.gameObject.SetActive(!genuineUnlocked);
            profileImage.gameObject.SetActive(genuineUnlocked);

            if (genuineUnlocked)
            {
                // Uses the bridge resolved in Awake, so UpdateDisplay must not run before this
                // component's Awake.
                profileImage.SetImage(gamingBridge_.GetProfilePictureUrl(friendGameId), true);
            }
            else
            {
                // TIME and any other non-JEWEL, non-SOCIAL value fall back to the time sprite.
                // SetNativeSize then resizes the image to that sprite.
                keyImage.sprite = progress == GateLockerProgress.JEWEL ? jewelSpr : timeSpr;
                keyImage.SetNativeSize();
            }
        }
    }
}
