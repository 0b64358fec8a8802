/*
 * Touch state contract: takes its context, has enter and exit hooks, and handles pointer acquire
 * and release.
 */
using UnityEngine.EventSystems;

public interface ITouchState
{
    void _SetContext(ITouchStateContext context);

    void OnEnter();

    void OnExit();

    void OnAcquire(PointerEventData eventData);

    void OnRelease(PointerEventData eventData);
}
