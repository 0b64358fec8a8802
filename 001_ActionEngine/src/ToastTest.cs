/*
 * Test that enqueues four identical toasts, which the Toast on this object shows one after
 * another.
 */
using UnityEngine;

[RequireComponent(typeof(Toast))]
public class ToastTest : TestBehaviour
{
    public override void Test()
    {
        var toast = this.GetComponent<Toast>();

        toast.Enqueue("Title", "Desc");
        toast.Enqueue("Title", "Desc");
        toast.Enqueue("Title", "Desc");
        toast.Enqueue("Title", "Desc");
    }
}
