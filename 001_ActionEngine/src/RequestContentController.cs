/*
 * Drives one friend picker tab with search filtering, per-friend selection, a select-all toggle
 * and a send button. SetFriends keeps the full list and a filtered copy. The filtered list
 * instance is handed to the adapter once and later refilled in place as the search text changes.
 * Selection, select-all and send always act on the full list, so friends hidden by the search stay
 * selected and are sent. Initialize must run before SetFriends, and SetFriends must run before any
 * button or search event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RequestContentController : MonoBehaviour
{
    [SerializeField] RequestListAdapter friendsAdapter;
    [SerializeField] InputField searchField;
    [SerializeField] EvledorButton eraseButton;
    [SerializeField] EvledorButton sendButton;
    [SerializeField] EvledorButton selectAllButton;
    [SerializeField] Image selectAllImage;
    [SerializeField] Sprite uncheckedSpr;
    [SerializeField] Sprite checkedSpr;
    
    List<FriendState> friends_;
    List<FriendState> filteredFriends_;

    public event Action<List<FriendState>> OnSend;

    public void Initialize()
    {
        searchField.onValueChange.AddListener(OnSearchFieldChanged);
        sendButton.SetClickHandler(OnSendClick);
        selectAllButton.SetClickHandler(OnSelectAllClick);
        eraseButton.SetClickHandler(OnEraseClick);
        friendsAdapter.OnItemToggle += OnFriendStateUpdate;
    }
    
    public void SetFriends(List<FriendState> friends)
    {
        friends_ = friends;
        filteredFriends_ = new List<FriendState>(friends.Count);
        UpdateFriends();
        // Filtering runs before the list is handed over, so the adapter's first build already sees
        // every friend.
        friendsAdapter.SetFriends(filteredFriends_);
        
        UpdateButtons();
    }

    void OnEraseClick()
    {
        searchField.text = string.Empty;
    }

    void SetSelectAll(bool check)
    {
        selectAllImage.sprite = check ? checkedSpr : uncheckedSpr;
        selectAllImage.SetNativeSize();
    }

    void OnSearchFieldChanged(string value)
    {
        UpdateFriends(value);
        friendsAdapter.UpdateList();
        UpdateButtons();
    }

    void OnFriendStateUpdate()
    {
        UpdateButtons();
    }

    void UpdateButtons()
    {
        bool anySelected = false;
        for (int i = 0, max = friends_.Count; i < max; i++)
        {
            if (!friends_[i].selected)
            {
                continue;
            }

            anySelected = true;
            break;
        }

        sendButton.interactable = anySelected;
        // An empty friend list counts as having a deselected friend, so select-all shows
        // unchecked.
        SetSelectAll(!HasDeselectedFriend());
        eraseButton.gameObject.SetActive(searchField.text.Length > 0);
    }

    bool HasDeselectedFriend()
    {
        if (friends_.Count == 0)
        {
            return true;
        }

        for (int i = 0; i < friends_.Count; i++)
        {
            var state = friends_[i];
            if (state.selected)
            {
                continue;
            }

            return true;
        }

        return false;
    }

    void OnSendClick()
    {
        var list = new List<FriendState>();
        for (int i = 0; i < friends_.Count; i++)
        {
            var state = friends_[i];
            if (state.selected)
            {
                list.Add(state);
            }
        }
        
        // The list holds the same FriendState objects, so the receiver sees and can change the
        // shared selection flags.
        OnSend?.Invoke(list);
    }

    void SetAllFriendsSelected(bool selected)
    {
        for (int i = 0; i < friends_.Count; i++)
        {
            friends_[i].selected = selected;
        }
    }

    void OnSelectAllClick()
    {
        // Acts as a toggle: if any friend is deselected, every friend becomes selected; otherwise
        // every friend is deselected.
        SetAllFriendsSelected(HasDeselectedFriend());
        UpdateButtons();
        friendsAdapter.UpdateList();
    }

    void UpdateFriends(string keyword = null)
    {
        filteredFriends_.Clear();
        // Null or empty search text restores the full list. Otherwise names are matched
        // case-insensitively by substring, so "AN" matches "Dana".
        if (keyword == null ||
            keyword.Length == 0)
        {
            filteredFriends_.AddRange(friends_);
            return;
        }
        
        var nKeyword = keyword.ToLower();
        for (int i = 0, max = friends_.Count; i < max; i++)
        {
            var friend = friends_[i];
            if (friend.name.ToLower().Contains(nKeyword))
            {
                filteredFriends_.Add(friend);
            }
        }
    }
}
