/*
 * Pools challenge panels: the serialized panel plus its clones sit hidden in panels_. CreatePanel
 * moves the first one into activePanels_ and scales it in, and ReleasePanel fades it out before
 * returning it to the pool. Hiding the status hides and remembers the panels whose tooltip is
 * visible, and showing the status reopens them after the show delay plus 0.45 seconds.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public sealed class ChallengeStatus : StatusBase
{
    [SerializeField]
    private ChallengePanel srcPanel;

    public int maxPanelCount = 2;

    private readonly List<ChallengePanel> panels_ = new List<ChallengePanel>();
    private readonly List<ChallengePanel> activePanels_ = new List<ChallengePanel>();
    private readonly List<ChallengePanel> savedVisiblePanels_ = new List<ChallengePanel>();

    protected override void OnActivate()
    {
        MakePanels();
        HidePanels();
    }

    private void MakePanels()
    {
        panels_.Add(srcPanel);

        // The serialized panel counts as one, so a maxPanelCount of 2 makes one clone, and a value
        // below 2 makes none.
        var panelCount = Mathf.Max(0, maxPanelCount - 1);
        for (int i = 0; i < panelCount; i++)
        {
            var go = Instantiate(srcPanel.gameObject);
            var status = go.GetComponent<ChallengePanel>();
            panels_.Add(status);

            var xform = status.transform;
            xform.SetParent(transform);
            xform.localPosition = Vector3.zero;
            xform.localScale = Vector3.one;
        }
    }

    private void HidePanels()
    {
        for (var i = 0; i < panels_.Count; i++)
        {
            panels_[i].transform.localScale = Vector3.zero;
            panels_[i].gameObject.SetActive(false);
        }
    }

    public ChallengePanel CreatePanel()
    {
        // Takes the oldest free panel. When every panel is in use, panels_ is empty and indexing
        // it throws, so callers can hold at most as many panels as were made.
        var panel = panels_[0];
        panels_.RemoveAt(0);
        activePanels_.Add(panel);

        // Kills tweens tagged with this panel, including an earlier scale-in that used
        // SetId(panel).
        panel.DOKill(false);

        panel.gameObject.SetActive(true);
        panel.transform.SetAsFirstSibling();
        panel.transform.localScale = Vector3.zero;
        panel.transform.DOScale(1.0f, 0.4f).SetId(panel)
            .OnUpdate(ApplyAnimationProperties);

        return panel;
    }

    public void ReleasePanel(ChallengePanel panel)
    {
        var cGroup = panel.GetComponent<CanvasGroup>();
        // The panel stays active until the fade ends; alpha is then reset to 1 so the next
        // CreatePanel starts it fully opaque.
        cGroup.DOFade(0.0f, 0.3f).OnComplete(() =>
        {
            cGroup.alpha = 1.0f;
            panels_.Add(panel);
            activePanels_.Remove(panel);
            panel.gameObject.SetActive(false);
        });
    }

    private void ApplyAnimationProperties()
    {
        // Sent on each scale-tween update so that components on this object that handle this
        // message can refresh while the panel grows.
        transform.SendMessage("OnDidApplyAnimationProperties", SendMessageOptions.DontRequireReceiver);
    }

    protected override void OnShow(float delay)
    {
        base.OnShow(delay);
        RestoreVisiblePanels(delay);
    }

    protected override void OnHide()
    {
        base.OnHide();
        SaveVisiblePanels();
    }

    private void SaveVisiblePanels()
    {
        savedVisiblePanels_.Clear();
        for (var i = 0; i < activePanels_.Count; i++)
        {
            var panel = activePanels_[i];
            if (!panel.IsVisible()) { continue; }

            savedVisiblePanels_.Add(panel);
            panel.Hide();
        }
    }

    private void RestoreVisiblePanels(float delay)
    {
        for (var i = 0; i < savedVisiblePanels_.Count; i++)
        {
            var panel = savedVisiblePanels_[i];
            Co.Delay(() => panel.Show(), delay + 0.45f, false);
        }
        savedVisiblePanels_.Clear();
    }
}
