/*
 * Carries the values a FriendBeatenPopup is opened with. Each setter stores its argument and
 * returns the same instance, so a caller can chain
 * prop.SetRank(3).SetFriendRank(4).SetFriendName(name) in one expression. The private setters
 * leave these methods as the only way to change a value.
 */
using System;

/// <summary>
/// Settings for FriendBeatenPopup: both ranks, the friend's name and both profile images, and the
/// share action.
/// </summary>
public sealed class FriendBeatenPopupProp : PopupProp<FriendBeatenPopupProp>
{
    /// <summary>
    /// The player's new rank.
    /// </summary>
    public int Rank { get; private set; }
    /// <summary>
    /// Set only by SetFriendRank; stays 0 until then.
    /// </summary>
    public int FriendRank { get; private set; }
    public string FriendName { get; private set; }
    public string FriendImageURL { get; private set; }
    public string PlayerImageURL { get; private set; }
    /// <summary>
    /// Null until SetOnShareClick is called.
    /// </summary>
    public Action OnShareClick { get; private set; }

    public FriendBeatenPopupProp SetRank(int rank)
    {
        Rank = rank;
        return this;
    }

    public FriendBeatenPopupProp SetFriendRank(int friendRank)
    {
        FriendRank = friendRank;
        return this;
    }

    public FriendBeatenPopupProp SetFriendName(string friendName)
    {
        FriendName = friendName;
        return this;
    }

    public FriendBeatenPopupProp SetFriendImageURL(string friendImageURL)
    {
        FriendImageURL = friendImageURL;
        return this;
    }

    public FriendBeatenPopupProp SetPlayerImageURL(string playerImageURL)
    {
        PlayerImageURL = playerImageURL;
        return this;
    }

    public FriendBeatenPopupProp SetOnShareClick(Action onShareClick)
    {
        OnShareClick = onShareClick;
        return this;
    }
}
