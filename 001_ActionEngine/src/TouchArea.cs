/*
 * Relays first-finger pointer input as screen positions. OnTouchDown and OnTouchUp fire once per
 * press, and OnTouchMove fires every frame in between with the position read from the stored press
 * event.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 스킬 컨트롤을 위한 터치 영역 컴포넌트
/// </summary>
public sealed class TouchArea : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
{
    public event Action<Vector2> OnTouchDown;


    public event Action<Vector2> OnTouchMove;


    public event Action<Vector2> OnTouchUp;


    PointerEventData pressedEvt_;


    public void OnPointerDown(PointerEventData eventData)
    {
        // Presses from other fingers neither start nor end tracking.
        if (!eventData.IsFirstFinger()) return;

        pressedEvt_ = eventData;

        if (OnTouchDown != null)
            OnTouchDown(eventData.position);
    }


    public void OnPointerUp(PointerEventData eventData)
    {
        if (!eventData.IsFirstFinger()) return;

        if (OnTouchUp != null)
            OnTouchUp(eventData.position);

        // Clearing this stops the per-frame move events.
        pressedEvt_ = null;
    }


    private void Update()
    {
        if (pressedEvt_ == null) return;

        if (OnTouchMove != null)
            OnTouchMove(pressedEvt_.position);
    }
}
