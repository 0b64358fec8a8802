/*
 * Tints each row background by its index, using the item's color cycle.
 */
using UnityEngine;

public class RequestBackgroundAdapter : EvledorListAdapter<RequestBackgroundItem>
{
    public override void OnFillItem(int index, RequestBackgroundItem item)
    {
        item.SetBackground(index);
    }
}
