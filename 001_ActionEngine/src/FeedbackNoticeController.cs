/*
 * Shows short text notices that slide up and fade. A single scene-wide instance is registered in
 * Awake. Show is ignored while a message is kept. Keep shows a message with no auto-hide and
 * blocks Show until Unkeep hides it. Text animations and the canvas fade each run in their own
 * ActionInstance, and every new animation kills the previous one in that instance, so calls can
 * interrupt each other.
 */
using UnityEngine;
using UnityEngine.UI;
using ActionEngine;

public sealed class FeedbackNoticeController : MonoBehaviour
{
    [SerializeField] Text text;
    [SerializeField] GameObject pivot;
    [SerializeField] CanvasGroup canvasGroup;

    RectTransform textTr_;

    public static FeedbackNoticeController Instance { get; private set; }

    readonly ActionEngine.ActionInstance actionInstance_ = new ActionEngine.ActionInstance();
    readonly ActionEngine.ActionInstance canvasGroupActionInstance_ = new ActionEngine.ActionInstance();

    // 나타날 때 오프셋
    [SerializeField] float appearDistance = -200f;
    bool isKeeping_;

    public bool IsKeeping { get { return isKeeping_; } }

    void Awake()
    {
        // The last instance to wake wins, and other code reaches the controller through Instance.
        Instance = this;

        text.color = ColorUtil.transparent;

        textTr_ = text.rectTransform;
        pivot.SetActive(false);
        // The text starts transparent and offset by appearDistance, and _Show animates it to
        // anchoredPosition zero.
        textTr_.anchoredPosition = new Vector2(0, appearDistance);

        SetActive(true);
    }

    public void SetActive(bool active)
    {
        // The running fade is killed first, so opposite SetActive calls do not fight over the
        // alpha.
        canvasGroupActionInstance_.Kill();
        canvasGroup.AEFade(active ? 1 : 0, 0.5f).Play(canvasGroupActionInstance_);
    }

    public void Keep(string message)
    {
        isKeeping_ = true;
        _Show(message, hideAutomatically: false);
    }

    public void Unkeep()
    {
        Hide();
        isKeeping_ = false;
    }

    public void Show(string message)
    {
        // While a message is kept, auto-hiding notices are dropped, not queued.
        if (isKeeping_)
        {
            return;
        }
        _Show(message, hideAutomatically: true);
    }

    void _Show(string message, bool hideAutomatically)
    {
        pivot.SetActive(true);
        text.text = message;

        // Killing the instance also cancels any pending auto-hide from an earlier Show.
        actionInstance_.Kill();
        var performer = ActionEngine.AE.Parallel(
            text.AEColor(Color.white, 0.5f),
            textTr_.AEAnchorPos(Vector3.zero, 0.5f).SetEasing(Easings.BackOut)
        );


        if (hideAutomatically)
        {
            // The auto-hide only fades the text and deactivates the pivot. Only Hide moves the
            // text back to appearDistance, so a notice shown after an auto-hide starts from zero
            // and does not slide.
            performer.AddAction(AE.Sequence(
                AE.Delay(1),
                text.AEColor(ColorUtil.transparent, 0.5f),
                AE.Script(() => pivot.SetActive(false))
            ));
        }

        performer.Play(actionInstance_);
    }

    void Hide()
    {
        actionInstance_.Kill();
        ActionEngine.AE.Sequence(
            text.AEColor(ColorUtil.transparent, 0.5f),
            AE.Script(() =>
            {
                pivot.SetActive(false);
                textTr_.anchoredPosition = new Vector2(0, appearDistance);
            })
        ).Play(actionInstance_);
    }
}
