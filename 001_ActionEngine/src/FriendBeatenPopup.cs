/*
 * Shows a popup comparing the player with a friend: both profile images, a localized line naming
 * the friend, and an action script fed both ranks. The script is built in OnOpen, played unscaled
 * once the open transition completes, and its instance is killed on dismiss. The share button only
 * forwards to the prop's callback.
 */
using ActionEngine;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public sealed class FriendBeatenPopup : Popup<FriendBeatenPopup, FriendBeatenPopupProp> {

    [SerializeField] private EvledorProfileImage friendImage;
    [SerializeField] private Transform friendObj;

    [SerializeField] private EvledorProfileImage playerImage;
    [SerializeField] private Transform playerObj;

    [SerializeField] private Text descriptionText;

    [SerializeField] private EvledorButton shareButton;

    [SerializeField] private AEScriptRunner friendBeatenAEX;

    private ActionEngine.ActionBase action_;
    /// <summary>
    /// One instance object is kept for the popup's whole lifetime and reused by every open, so Kill
    /// in OnDismiss stops whatever the most recent play started.
    /// </summary>
    private readonly ActionInstance actionInstance_ = new ActionInstance();


    public override bool IsSupportBarGroup () => false;

    protected override void OnAwake () {
        shareButton.SetClickHandler(OnShareClick);
    }


    protected override void OnOpen () {
        friendImage.SetImage(Prop.FriendImageURL, true);
        playerImage.SetImage(Prop.PlayerImageURL, true);
        
        descriptionText.text = Locale.Format("friend_beaten_popup.desc", StringUtil.Truncate(Prop.FriendName, 5));

        action_ = friendBeatenAEX.Create(new Dictionary<string, object> {
            {"$friend_rank", Prop.FriendRank},
            {"$me_rank", Prop.Rank},
        });
    }

    protected override void OnOpenComplete () {
        AE.PlayUnscaled(action_, actionInstance_);
    }

    protected override void OnDismiss () {
        actionInstance_?.Kill();
    }

    private void OnShareClick () {
        Prop.OnShareClick?.Invoke();
    }

}
