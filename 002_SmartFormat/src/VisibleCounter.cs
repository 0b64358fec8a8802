/*
 * Reference-counts visibility: onShow fires only when AddCount takes the count from 0 to 1, and
 * onHide only when RemoveCount takes it from 1 to 0.
 */
using System;

public class VisibleCounter
{
    private int count_;
    public VisibleCounter(bool visibleOnInit)
    {
        if (visibleOnInit) count_ = 1;
    }
    public int Count {get {return count_;}}

    public void AddCount(Action onShow = null)
    {
        count_++;
        if (count_ == 1 && onShow != null) onShow();
    }

    public void RemoveCount(Action onHide = null)
    {
        count_--;
        if (count_ == 0 && onHide != null) onHide();
    }
}
