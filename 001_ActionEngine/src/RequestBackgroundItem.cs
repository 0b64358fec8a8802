/*
 * Colors a row background by cycling through the configured colors.
 */
using UnityEngine;
using UnityEngine.UI;

public class RequestBackgroundItem : EvledorListItem
{
    [SerializeField] Color[] colors;
    [SerializeField] Image image;

    public void SetBackground(int index)
    {
        int repeatTimes = Mathf.CeilToInt(Mathf.Abs(index) / (float)colors.Length);
        // Adding repeatTimes times the length keeps the operand non-negative. With 3 colors, index
        // -1 gives 2 and index 4 gives 1.
        int idx = (repeatTimes * colors.Length + index) % colors.Length;
        
        image.color = colors[idx];
    }
}
