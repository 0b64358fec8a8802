/*
 * Record list row that only writes the given title and content strings into its two text fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class RecordListItem : EvledorListItem
{
    [SerializeField] Text titleText;
    [SerializeField] Text contentText;

    public void SetTitle(string title)
    {
        titleText.text = title;
    }
    
    public void SetContent(string content)
    {
        contentText.text = content;
    }
}
