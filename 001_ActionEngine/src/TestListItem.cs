/*
 * List row that shows a test's name; clicking runs the action and then toasts, and no toast is
 * queued if the action throws.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestListItem : EvledorListItem
{
    public Text titleText;
    public EvledorButton testButton;
    
    public void SetTest(string testName, System.Action onExecute)
    {
        this.titleText.text = testName;
        this.testButton.SetClickHandler(() =>
        {
            onExecute();
            Toast.instance.Enqueue("Test Executed", testName);
        });
    }
}
