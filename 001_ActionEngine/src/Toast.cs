/*
 * Shows queued toasts one at a time. Enqueue adds to a static queue, and Update pops one entry
 * only when the defer time has passed, the body is hidden and no scene is loading. Awake publishes
 * the latest instance; onToastShow fires before each display and onToastHide after the body
 * closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Toast : TestBehaviour
{
    private struct ToastInfo
    {
        public string title;
        public string description;
    }

    public static Toast instance { get; private set; }
    public bool isToastShowing => this.toastObj.showing;

    public Action onToastShow = null;
    public Action onToastHide = null;

    [SerializeField] private ToastBody toastObj = null;

    /// <summary>
    /// Static, so every Toast instance shares queued entries and they outlive any one instance.
    /// </summary>
    private static Queue<ToastInfo> toastQueue_ = new Queue<ToastInfo>();

    private float deferUnscaledTime_;

    private void Awake()
    {
        Toast.instance = this;
    }

    public void Enqueue(string title, string description)
    {
        var info = new ToastInfo();

        info.title = title;
        info.description = description;

        Toast.toastQueue_.Enqueue(info);
    }

    void Update()
    {
        // Example: Defer(3) at unscaled time 10 stores 13, so nothing shows until unscaledTime
        // exceeds 13.
        if (this.deferUnscaledTime_ < Time.unscaledTime)
        {
            if (Toast.toastQueue_.Count > 0 && !this.toastObj.showing)
            {
                // Returning leaves the entry queued, and a later frame pops it once loading ends.
                if (SceneLoader.IsLoading)
                {
                    return;
                }

                var info = Toast.toastQueue_.Dequeue();

                if (this.onToastShow != null)
                {
                    this.onToastShow();
                }

                this.toastObj.Show(info.title, info.description, 1.7f, () => 
                {
                    if (this.onToastHide != null)
                    {
                        this.onToastHide();
                    }
                });
            }
        }
    }

    public override void Test()
    {
        this.Enqueue("test hehe", "Hahahoo");
    }

    /// <summary>
    /// 앱이 백그라운드로 다녀왔을 때 발생하는 팝업 경합 문제를 방지하기 위해 Toast의 처리를 잠시 연기
    /// </summary>
    public void Defer(float delay_sec)
    {
        this.deferUnscaledTime_ = Time.unscaledTime + delay_sec;
    }
}
