/*
 * Shows the rescued count over the maximum from the rescue counter and redraws on both EVENT and
 * EVENT_EX callbacks. It also lends effect objects from a pool filled with five instances of the
 * source object at activation.
 */
using UnityEngine;
using ActionEngine;
using UnityEngine.UI;

public class RescueStatus : StatusBase
{
    [SerializeField]
    private Text testText;

    [SerializeField]
    private RectTransform effectParent;
    [SerializeField]
    private RectTransform effectObjSrc;

    private MonoObjectPool<RectTransform> effectObjPool_;
    private RescueActionCounter actionCounter_;

    protected override void OnActivate()
    {
        actionCounter_ = GameContext.FindOrCreateActionCounter<RescueActionCounter>();
        actionCounter_.Listen((int)ActionCounterCallbackKind.EVENT_EX, UpdateDisplay);
        actionCounter_.Listen((int)ActionCounterCallbackKind.EVENT, UpdateDisplay);

        UpdateDisplay();

        effectObjPool_ = new MonoObjectPool<RectTransform>(effectParent, effectObjSrc);
        effectObjPool_.CreateObjects(5);
    }

    private void UpdateDisplay()
    {
        testText.text = actionCounter_.RescuedCount + " / " + actionCounter_.MaxCount;
    }

    public RectTransform GetEffectObject()
    {
        // Callers return each object through PoolEffectObject when its effect ends, so the pool
        // can reuse it.
        return effectObjPool_.GetObjectWithIdentity(effectParent);
    }

    public void PoolEffectObject(RectTransform effectObj)
    {
        effectObjPool_.PoolObject(effectObj);
    }
}
