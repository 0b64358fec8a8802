/*
 * Shows and hides the control panel through a VisibleCounter that starts visible. Each call hands
 * it a callback that toggles raycast blocking and slides the panel with the position flip. The
 * counter decides when those callbacks run.
 */
using UnityEngine;
using Backpack;

[RequireComponent(typeof(CanvasGroup))]
public class CharacterControlDisplay : MonoBehaviour
{
    VisibleCounter visCounter_;
    CanvasGroup canvasGroup_;
    EvledorAnchoredPositionFlip posFlip_;

    public static CharacterControlDisplay Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
        visCounter_ = new VisibleCounter(true);
        canvasGroup_ = GetComponent<CanvasGroup>();
        posFlip_ = GetComponent<EvledorAnchoredPositionFlip>();
    }

    public void Show(bool useTween = true)
    {
        visCounter_.AddCount(() =>
        {
            canvasGroup_.blocksRaycasts = true;
            posFlip_.Show(useTween);
        });
    }

    public void Hide(bool useTween = true)
    {
        visCounter_.RemoveCount(() =>
        {
            canvasGroup_.blocksRaycasts = false;
            posFlip_.Hide(useTween);
        });
    }
}
