/*
 * Places a gauge star along its parent's width and switches it on or off, either instantly by
 * scale or through its script runners.
 */
using UnityEngine;

public sealed class ScoreStatusStar : MonoBehaviour
{
    [SerializeField]
    private RectTransform activeObj;
    [SerializeField]
    private ActionEngine.AEScriptRunner activateAEX;
    [SerializeField]
    private ActionEngine.AEScriptRunner deactivateAEX;

    private bool isActive_ = true;

    public void SetPosition(float p)
    {
        var rTransform = GetComponent<RectTransform>();
        var p_rTransform = rTransform.parent.GetComponent<RectTransform>();

        var width = p_rTransform.sizeDelta.x;
        // p is a fraction of the parent width, so 0.25 of a 400-wide parent anchors the star at
        // 100.
        rTransform.SetAnchorX(width * p);
    }

    public bool IsActive
    {
        get { return isActive_; }
    }

    public void SetActive(bool active, bool tween)
    {
        // Both runners are killed first so an earlier animation cannot finish after the new state
        // is set.
        activateAEX.Kill();
        deactivateAEX.Kill();
        isActive_ = active;

        if (!tween)
        {
            activeObj.localScale = active ? Vector3.one : Vector3.zero;
            return;
        }

        if (active) { activateAEX.Play(); }
        else { deactivateAEX.Play(); }
    }
}
