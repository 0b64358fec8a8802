/*
 * Base for status panels that start inactive and hidden, are activated with a game scene, and are
 * shown or hidden through a flip effect. OnInitialize runs on the first activation only, and
 * OnActivate runs on every activation. HoldForSeconds makes Show and Hide calls queue for the
 * given time. When the hold ends, the queued calls replay in call order, each tweened and with no
 * delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class StatusBase : MonoBehaviour, IStatusBase
{
    [SerializeField]
    private EvledorFlipBase flip;

    private bool initialized_;
    private const int COMMAND_SHOW = 1;
    private const int COMMAND_HIDE = 2;
    private bool isHolding_;
    private readonly Queue<int> holdingCommands_ = new Queue<int>();
    private Coroutine lastHoldCoroutine_;

    public bool Activated { get; private set; }
    public GameScene GameContext { get; private set; }

    private void Awake()
    {
        gameObject.SetActive(false);
        flip.Hide(false, null);
    }

    public void Activate(GameScene gameContext)
    {
        // Repeat calls are ignored until Deactivate, so OnActivate runs once per activation.
        if (Activated) { return; }
        Activated = true;
        gameObject.SetActive(true);

        GameContext = gameContext;

        if (!initialized_)
        {
            OnInitialize();
            initialized_ = true;
        }

        OnActivate();
    }

    public void Deactivate()
    {
        if (!Activated) { return; }
        Activated = false;
        gameObject.SetActive(false);
        OnDeactivate();
    }

    protected virtual void OnInitialize() { }
    protected abstract void OnActivate();
    protected virtual void OnDeactivate() { }

    public void Show(bool useTween, float delay = 0)
    {
        if (isHolding_)
        {
            holdingCommands_.Enqueue(COMMAND_SHOW);
        }
        else
        {
            flip.Show(useTween, delay);
            OnShow(delay);
        }
    }

    public void Hide(bool useTween)
    {
        if (isHolding_)
        {
            holdingCommands_.Enqueue(COMMAND_HIDE);
        }
        else
        {
            flip.Hide(useTween, null);
            OnHide();
        }
    }

    protected virtual void OnShow(float delay) { }
    protected virtual void OnHide() { }

    public void HoldForSeconds(float seconds)
    {
        // A new hold replaces the old coroutine and restarts the timer; commands already queued
        // stay and replay when the newest hold ends.
        if (lastHoldCoroutine_ != null) { StopCoroutine(lastHoldCoroutine_); }
        lastHoldCoroutine_ = StartCoroutine(_HoldForSeconds(seconds));
    }

    private IEnumerator _HoldForSeconds(float seconds)
    {
        isHolding_ = true;

        yield return new WaitForSeconds(seconds);

        isHolding_ = false;
        // isHolding_ is cleared before the replay, so these Show and Hide calls run directly
        // instead of being queued again.
        while (holdingCommands_.Count > 0)
        {
            var cmd = holdingCommands_.Dequeue();
            if (cmd == COMMAND_SHOW)
            {
                Show(true, 0.0f);
            }
            else
            {
                Hide(true);
            }
        }
    }
}
