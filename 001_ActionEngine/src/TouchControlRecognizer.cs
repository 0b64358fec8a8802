using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Turns the pointers on this object into clicks, drags and pinches for the registered
/// listeners, in the order they registered. A press that moves less than dragThreshold pixels
/// before its release is a click; a second finger turns the touch into a pinch, which gives no
/// click.
/// </summary>
[DisallowMultipleComponent]
public sealed class TouchControlRecognizer : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    public float dragThreshold = 10f;

    // Each listener with the event kind it registered for, so a listener registered for two kinds
    // gets each event once.
    readonly List<KeyValuePair<Type, ITouchEventBase>> listeners_ = new List<KeyValuePair<Type, ITouchEventBase>>();
    readonly Dictionary<int, Vector2> pointers_ = new Dictionary<int, Vector2>();
    int firstPointerId_ = -1;
    Vector2 pressPosition_;
    bool dragging_;
    bool pinching_;
    float pinchStartDistance_;

    public void Register<T>(T listener) where T : ITouchEventBase
    {
        listeners_.Add(new KeyValuePair<Type, ITouchEventBase>(typeof(T), listener));
    }

    void Emit<T>(Action<T> handler) where T : class, ITouchEventBase
    {
        foreach (var listener in listeners_.ToArray())
        {
            if (listener.Key == typeof(T))
            {
                handler((T)listener.Value);
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        pointers_[eventData.pointerId] = eventData.position;
        if (pointers_.Count == 1)
        {
            firstPointerId_ = eventData.pointerId;
            pressPosition_ = eventData.position;
            dragging_ = false;
            return;
        }
        if (pointers_.Count == 2 && !pinching_)
        {
            EndDrag(eventData.position);
            firstPointerId_ = -1;
            pinching_ = true;
            pinchStartDistance_ = Mathf.Max(1f, PointerDistance());
            Emit<IPinchZoomEvent>(x => x.OnBegin());
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        pointers_[eventData.pointerId] = eventData.position;
        if (pinching_)
        {
            var data = new PinchZoomEventData(PointerDistance() / pinchStartDistance_);
            Emit<IPinchZoomEvent>(x => x.OnUpdate(data));
            return;
        }
        if (eventData.pointerId != firstPointerId_)
        {
            return;
        }
        if (!dragging_)
        {
            if ((eventData.position - pressPosition_).magnitude < dragThreshold)
            {
                return;
            }
            dragging_ = true;
            var begin = new TouchEventData(pressPosition_);
            Emit<IJustDragEvent>(x => x.OnBegin(begin));
        }
        var drag = new TouchEventData(eventData.position);
        Emit<IJustDragEvent>(x => x.OnDrag(drag));
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        pointers_.Remove(eventData.pointerId);
        if (pinching_)
        {
            if (pointers_.Count < 2)
            {
                pinching_ = false;
                Emit<IPinchZoomEvent>(x => x.OnEnd());
            }
            return;
        }
        if (eventData.pointerId != firstPointerId_)
        {
            return;
        }
        firstPointerId_ = -1;
        if (dragging_)
        {
            EndDrag(eventData.position);
            return;
        }
        var click = new TouchEventData(eventData.position);
        Emit<IClickEvent>(x => x.OnClick(click));
    }

    void EndDrag(Vector2 position)
    {
        if (!dragging_)
        {
            return;
        }
        dragging_ = false;
        var end = new TouchEventData(position);
        Emit<IJustDragEvent>(x => x.OnEnd(end));
    }

    float PointerDistance()
    {
        var positions = new List<Vector2>(pointers_.Values);
        return (positions[0] - positions[1]).magnitude;
    }
}
