/*
 * List adapter over a list of friend states that relays row toggles as one OnItemToggle event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RequestListAdapter : EvledorListAdapter<RequestListItem>
{
    List<FriendState> friends_;

    public event Action OnItemToggle;
    
    public void SetFriends(List<FriendState> friends)
    {
        friends_ = friends;
        UpdateList();
    }
    
    public override void OnFillItem(int index, RequestListItem item)
    {
        item.SetFriendState(friends_[index]);
        // The listener is set again on each fill, so whichever item shows the row reports to this
        // adapter.
        item.SetToggleListener(HandleOnItemToggle);
    }

    void HandleOnItemToggle()
    {
        OnItemToggle?.Invoke();
    }

    public override int GetItemCount()
    {
        return friends_?.Count ?? 0;
    }
}
