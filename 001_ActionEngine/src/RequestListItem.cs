/*
 * Friend row with a name and a selection toggle.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RequestListItem : EvledorListItem
{
    [SerializeField] Text testText;
    [SerializeField] EvledorToggle checkToggle;

    Action listener_;
    
    public void SetFriendState(FriendState state)
    {
        testText.text = state.name;

        // The toggle reads selected as 1 or 0. A click flips the flag on the shared FriendState,
        // then notifies the listener.
        checkToggle.SetToggleHandler(() => state.selected ? 1 : 0, () =>
        {
            state.selected = !state.selected;
            listener_?.Invoke();
        });
    }

    public void SetToggleListener(Action listener)
    {
        listener_ = listener;
    }
}
