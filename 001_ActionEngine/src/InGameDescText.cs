/*
 * Fades a title and content panel in and out over 0.25s. Tweens are killed by the id this, so a
 * Show interrupts a pending Hide before its OnComplete can deactivate the object.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class InGameDescText : MonoBehaviour
{
    public Text title;
    public Text content;
    public CanvasGroup canvasGroup;

    public static InGameDescText Instance
    {
        get;
        private set;
    }

    void Awake()
    {
        Instance = this;
        gameObject.SetActive(false);
        canvasGroup.alpha = 0;
    }

    public void Show(string title, string content)
    {
        this.title.text = title;
        this.content.text = content;
        gameObject.SetActive(true);
        DOTween.Kill(this);
        canvasGroup.DOFade(1, 0.25f).SetId(this);
    }

    public void Hide()
    {
        DOTween.Kill(this);
        canvasGroup.DOFade(0, 0.25f).SetId(this).OnComplete(() => gameObject.SetActive(false));
    }
}
