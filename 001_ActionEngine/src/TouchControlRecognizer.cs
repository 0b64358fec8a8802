using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Turns the first pointer on this object into clicks and drags for the registered listeners, in
/// the order they registered. A press that moves less than dragThreshold pixels before its release
/// is a click. Other pointers pressed meanwhile are ignored.
/// </summary>
[DisallowMultipleComponent]
public sealed class TouchControlRecognizer : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    public float dragThreshold = 10f;

    // Each listener with the event kind it registered for, so a listener registered for two kinds
    // gets each event once.
    readonly List<KeyValuePair<Type, ITouchEventBase>> listeners_ = new List<KeyValuePair<Type, ITouchEventBase>>();
    int firstPointerId_ = -1;
    Vector2 pressPosition_;
    bool dragging_;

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
        if (firstPointerId_ != -1)
        {
            return;
        }
        firstPointerId_ = eventData.pointerId;
        pressPosition_ = eventData.position;
        dragging_ = false;
    }

    public void OnDrag(PointerEventData eventData)
    {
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
        if (eventData.pointerId != firstPointerId_)
        {
            return;
        }
        firstPointerId_ = -1;
        if (dragging_)
        {
            dragging_ = false;
            var end = new TouchEventData(eventData.position);
            Emit<IJustDragEvent>(x => x.OnEnd(end));
            return;
        }
        var click = new TouchEventData(eventData.position);
        Emit<IClickEvent>(x => x.OnClick(click));
    }
}
