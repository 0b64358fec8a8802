/*
 * Friend request popup with a game-friends tab and an all-friends tab, each run by its own content
 * controller. The prop supplies both lists and an OnSend callback. Sending from either tab passes
 * the selected friends to that callback and dismisses the popup.
 */
using System.Collections.Generic;
using Puppy;
using UnityEngine;

public sealed class FriendState
{
    public string name;
    public string pictureUrl;
    public bool selected;
}

public class RequestPopupProp : PopupProp<RequestPopupProp>
{
    public List<FriendState> GameFriends { get; private set; }
    public List<FriendState> AllFriends { get; private set; }
    public System.Action<List<FriendState>> OnSend { get; private set; }

    /// <summary>
    /// Fills both lists with generated entries, none selected: 100 named game_0 to game_99 and 2000
    /// named all_0 to all_1999.
    /// </summary>
    public RequestPopupProp FillTestFriends()
    {
        var gameFriends = new List<FriendState>();
        for (int i = 0; i < 100; i++)
        {
            var state = new FriendState();
            state.name = "game_" + i;
            state.selected = false;
            gameFriends.Add(state);
        }

        GameFriends = gameFriends;
        
        var allFriends = new List<FriendState>();
        for (int i = 0; i < 2000; i++)
        {
            var state = new FriendState();
            state.name = "all_" + i;
            state.selected = false;
            allFriends.Add(state);
        }
        
        AllFriends = allFriends;
        
        return this;
    }

    public RequestPopupProp SetOnSend(System.Action<List<FriendState>> onSend)
    {
        OnSend = onSend;
        return this;
    }
}

public class RequestPopup : Popup<RequestPopup, RequestPopupProp>
{
    [SerializeField] RequestContentController gameFriendsController;
    [SerializeField] RequestContentController allFriendsController;
    
    protected override void OnAwake()
    {
        gameFriendsController.Initialize();
        allFriendsController.Initialize();
        gameFriendsController.OnSend += OnSendRequest;
        allFriendsController.OnSend += OnSendRequest;
    }

    protected override void OnOpen()
    {
        // The prop's list instances are passed as they are, so selection changes land on the
        // prop's FriendState objects.
        gameFriendsController.SetFriends(Prop.GameFriends);
        allFriendsController.SetFriends(Prop.AllFriends);
    }
    
    void OnSendRequest(List<FriendState> obj)
    {
        if(Prop != null && Prop.OnSend != null)
            Prop.OnSend(obj);
        // Dismiss runs even when no OnSend callback is set.
        Dismiss();
    }
}
