// Stand-in for the Unity engine UI (UnityEngine.EventSystems handler interfaces and ExecuteEvents): plain event dispatch.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IInitializePotentialDragHandler : IEventSystemHandler
    {
        void OnInitializePotentialDrag(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public interface IDropHandler : IEventSystemHandler
    {
        void OnDrop(PointerEventData eventData);
    }

    public interface IScrollHandler : IEventSystemHandler
    {
        void OnScroll(PointerEventData eventData);
    }

    /// <summary>
    /// Sends an event to the components of an object that implement a handler interface. Disabled
    /// behaviours and inactive objects receive nothing.
    /// </summary>
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static T ValidateEventData<T>(BaseEventData data) where T : class
        {
            var t = data as T;
            if (t == null)
            {
                throw new System.ArgumentException("Invalid type: " + data.GetType() + " passed to event expecting " + typeof(T));
            }
            return t;
        }

        public static EventFunction<IPointerEnterHandler> pointerEnterHandler
        {
            get { return (h, e) => h.OnPointerEnter(ValidateEventData<PointerEventData>(e)); }
        }

        public static EventFunction<IPointerExitHandler> pointerExitHandler
        {
            get { return (h, e) => h.OnPointerExit(ValidateEventData<PointerEventData>(e)); }
        }

        public static EventFunction<IPointerDownHandler> pointerDownHandler
        {
            get { return (h, e) => h.OnPointerDown(ValidateEventData<PointerEventData>(e)); }
        }

        public static EventFunction<IPointerUpHandler> pointerUpHandler
        {
            get { return (h, e) => h.OnPointerUp(ValidateEventData<PointerEventData>(e)); }
        }

        public static EventFunction<IPointerClickHandler> pointerClickHandler
        {
            get { return (h, e) => h.OnPointerClick(ValidateEventData<PointerEventData>(e)); }
        }

        public static EventFunction<IInitializePotentialDragHandler> initializePotentialDrag
        {
            get { return (h, e) => h.OnInitializePotentialDrag(ValidateEventData<PointerEventData>(e)); }
        }

        public static EventFunction<IBeginDragHandler> beginDragHandler
        {
            get { return (h, e) => h.OnBeginDrag(ValidateEventData<PointerEventData>(e)); }
        }

        public static EventFunction<IDragHandler> dragHandler
        {
            get { return (h, e) => h.OnDrag(ValidateEventData<PointerEventData>(e)); }
        }

        public static EventFunction<IEndDragHandler> endDragHandler
        {
            get { return (h, e) => h.OnEndDrag(ValidateEventData<PointerEventData>(e)); }
        }

        /// <summary>
        /// Unity's ExecuteEvents also offers scrollHandler, selectHandler, submitHandler and other
        /// functions that this stub does not have. IScrollHandler can therefore be reached here
        /// only through a hand-written EventFunction.
        /// </summary>
        public static EventFunction<IDropHandler> dropHandler
        {
            get { return (h, e) => h.OnDrop(ValidateEventData<PointerEventData>(e)); }
        }

        static bool ShouldSendTo(Component c)
        {
            var b = c as Behaviour;
            return b == null || b.isActiveAndEnabled;
        }

        static List<T> HandlersOn<T>(GameObject target) where T : IEventSystemHandler
        {
            var result = new List<T>();
            if (target == null || !target.activeInHierarchy)
            {
                return result;
            }
            foreach (var c in target.GetComponents<Component>())
            {
                if (c is T && ShouldSendTo(c))
                {
                    result.Add((T)(object)c);
                }
            }
            return result;
        }

        /// <summary>Calls the function on every handler of type T on the target; true if there was one.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var handlers = HandlersOn<T>(target);
            foreach (var h in handlers)
            {
                try
                {
                    functor(h, eventData);
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handlers.Count > 0;
        }

        /// <summary>Sends to the first object from root upward that handles T; returns that object or null.</summary>
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            var handler = GetEventHandler<T>(root);
            if (handler == null)
            {
                return null;
            }
            Execute(handler, eventData, callbackFunction);
            return handler;
        }

        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler
        {
            return HandlersOn<T>(go).Count > 0;
        }

        /// <summary>The object itself or its nearest parent that has an active handler of type T.</summary>
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            if (root == null)
            {
                return null;
            }
            for (var t = root.transform; t != null; t = t.parent)
            {
                if (CanHandleEvent<T>(t.gameObject))
                {
                    return t.gameObject;
                }
            }
            return null;
        }
    }
}
