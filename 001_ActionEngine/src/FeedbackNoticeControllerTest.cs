/*
 * Shows a "test" notice through the FeedbackNoticeController on the same object when the test hook
 * runs.
 */
using UnityEngine;
using ActionEngine;

[RequireComponent(typeof(FeedbackNoticeController))]
public class FeedbackNoticeControllerTest : TestBehaviour
{
    public override void Test()
    {
        var controller = GetComponent<FeedbackNoticeController>();
        controller.Show("test");
    }
}
