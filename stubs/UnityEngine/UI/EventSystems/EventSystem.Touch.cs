// Stand-in for the Unity engine UI (UnityEngine.EventSystems.EventSystem, input module part): the host's touch entry, by object name.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// What a finger on an object does, for the host and tests: the object is found by name or path among the
    /// active objects (Pick; "NAME#N" is the Nth of that name), and the pointer events go to the handlers that
    /// a finger on it would reach: the object itself or its nearest parent with a handler for that event.
    /// An object that a CanvasGroup with blocksRaycasts off, or an ICanvasRaycastFilter that refuses,
    /// keeps from being hit cannot be touched (the call returns false).
    /// Pointer ids are finger ids: 0 is the first finger.
    /// </summary>
    public partial class EventSystem
    {
        sealed class Touch
        {
            public PointerEventData data;
            public GameObject over;
        }

        static readonly Dictionary<int, Touch> touches_ = new Dictionary<int, Touch>();
        static GameObject lastClickObject_;
        static float lastClickTime_;

        /// <summary>Finger down on the active object with this name (or path); false if none can be touched.</summary>
        public static bool TouchDown(string objectName, int pointerId = 0)
        {
            return TouchDown(Pick(objectName), pointerId);
        }

        /// <summary>Finger down on the object, at its screen position or at the given screen point.</summary>
        public static bool TouchDown(GameObject target, int pointerId = 0, Vector2? screenPosition = null)
        {
            if (!IsTouchable(target))
            {
                return false;
            }
            if (touches_.ContainsKey(pointerId))
            {
                TouchUp(pointerId);
            }

            var data = new PointerEventData(current);
            data.pointerId = pointerId;
            data.position = screenPosition ?? ScreenPositionOf(target);
            data.pressPosition = data.position;
            data.eligibleForClick = true;
            data.useDragThreshold = true;

            var touch = new Touch { data = data, over = target };
            touches_[pointerId] = touch;

            SendEnter(touch);

            var pressed = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
            if (pressed == null)
            {
                pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            }

            float now = Time.unscaledTime;
            if (pressed != null && pressed == lastClickObject_ && now - lastClickTime_ < 0.3f)
            {
                data.clickCount++;
            }
            else
            {
                data.clickCount = 1;
            }
            data.pointerPress = pressed;

            data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(target);
            if (data.pointerDrag != null)
            {
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.initializePotentialDrag);
            }
            return true;
        }

        /// <summary>Moves a pressed finger by a screen delta (pixels): begins the drag past the drag threshold, then drags.</summary>
        public static bool TouchMove(Vector2 screenDelta, int pointerId = 0)
        {
            Touch touch;
            if (!touches_.TryGetValue(pointerId, out touch))
            {
                return false;
            }
            var data = touch.data;
            data.Reset();
            data.position = data.position + screenDelta;

            if (data.pointerDrag == null)
            {
                return true;
            }
            if (!data.dragging)
            {
                float threshold = current != null ? current.pixelDragThreshold : 10f;
                if (!data.useDragThreshold || (data.position - data.pressPosition).sqrMagnitude >= threshold * threshold)
                {
                    ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
                    data.dragging = true;
                }
            }
            if (data.dragging)
            {
                if (data.pointerPress != data.pointerDrag)
                {
                    ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
                    data.eligibleForClick = false;
                    data.pointerPress = null;
                }
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
            }
            return true;
        }

        /// <summary>Lifts a finger: pointer up, then a click when it was released on what it pressed, then the end of a drag.</summary>
        public static bool TouchUp(int pointerId = 0)
        {
            Touch touch;
            if (!touches_.TryGetValue(pointerId, out touch))
            {
                return false;
            }
            touches_.Remove(pointerId);
            var data = touch.data;
            data.Reset();

            ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);

            var clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(touch.over);
            if (data.pointerPress != null && data.pointerPress == clickHandler && data.eligibleForClick)
            {
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
                lastClickObject_ = data.pointerPress;
                lastClickTime_ = Time.unscaledTime;
            }
            else if (data.pointerDrag != null && data.dragging)
            {
                ExecuteEvents.ExecuteHierarchy(touch.over, data, ExecuteEvents.dropHandler);
            }

            data.eligibleForClick = false;
            data.pointerPress = null;

            if (data.pointerDrag != null && data.dragging)
            {
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
            }
            data.dragging = false;
            data.pointerDrag = null;

            SendExit(touch);
            return true;
        }

        /// <summary>A tap: finger down and up on the named object in the same frame.</summary>
        public static bool Click(string objectName, int pointerId = 0)
        {
            return Click(Pick(objectName), pointerId);
        }

        public static bool Click(GameObject target, int pointerId = 0, Vector2? screenPosition = null)
        {
            if (!TouchDown(target, pointerId, screenPosition))
            {
                return false;
            }
            return TouchUp(pointerId);
        }

        /// <summary>
        /// Presses the named object, moves the finger by screenDelta in equal steps with one frame
        /// (PlayerLoop.RunFrame) after each step, then lifts it.
        /// </summary>
        public static bool Drag(string objectName, Vector2 screenDelta, int frames = 10, int pointerId = 0)
        {
            return Drag(Pick(objectName), screenDelta, frames, pointerId);
        }

        public static bool Drag(GameObject target, Vector2 screenDelta, int frames = 10, int pointerId = 0)
        {
            if (!TouchDown(target, pointerId))
            {
                return false;
            }
            if (frames < 1)
            {
                frames = 1;
            }
            var step = screenDelta / frames;
            for (int i = 0; i < frames; i++)
            {
                TouchMove(step, pointerId);
                PlayerLoop.RunFrame();
            }
            return TouchUp(pointerId);
        }

        /// <summary>
        /// The object of that name or path ("parent/child", the child at any depth under the parent;
        /// "/root/child") among the active objects (all of them with includeInactive), in the order they
        /// were made; "NAME#N" is the Nth of them (from 1).
        /// </summary>
        public static GameObject Pick(string objectName, bool includeInactive = false)
        {
            int n, hash = objectName.LastIndexOf('#');
            if (hash > 0 && int.TryParse(objectName.Substring(hash + 1), out n))
            {
                objectName = objectName.Substring(0, hash);
            }
            else
            {
                n = 1;
            }
            var names = objectName.TrimStart('/').Split('/');
            foreach (var go in PlayerLoop.AllObjects())
            {
                var t = go.transform;
                int i = names.Length - 1;
                for (; i >= 0 && t != null && (t.name == names[i] || i < names.Length - 1); t = t.parent)
                {
                    if (t.name == names[i])
                    {
                        i--;
                    }
                }
                if (i < 0 && (t == null || !objectName.StartsWith("/")) && (includeInactive || go.activeInHierarchy) && --n == 0)
                {
                    return go;
                }
            }
            return null;
        }

        /// <summary>Whether a finger on the object would hit it (active, not blocked by a CanvasGroup or a raycast filter).</summary>
        public static bool IsTouchable(GameObject target)
        {
            if (target == null || !target.activeInHierarchy)
            {
                return false;
            }
            var pos = ScreenPositionOf(target);
            bool groupsApply = true;
            for (var t = target.transform; t != null; t = t.parent)
            {
                foreach (var c in t.GetComponents<Component>())
                {
                    var group = c as CanvasGroup;
                    if (group != null)
                    {
                        if (!groupsApply || !group.enabled)
                        {
                            continue;
                        }
                        if (!group.blocksRaycasts)
                        {
                            return false;
                        }
                        if (group.ignoreParentGroups)
                        {
                            groupsApply = false;
                        }
                        continue;
                    }
                    var filter = c as ICanvasRaycastFilter;
                    var behaviour = c as Behaviour;
                    if (filter != null && (behaviour == null || behaviour.enabled) && !filter.IsRaycastLocationValid(pos, null))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Screen pixels of the object's centre: for an object under a Canvas, its rect centre measured
        /// from the root canvas's lower-left corner (the canvas covers the screen); otherwise its x, y.
        /// </summary>
        public static Vector2 ScreenPositionOf(GameObject target)
        {
            var rt = target.transform as RectTransform;
            if (rt == null)
            {
                return target.transform.position;
            }
            return RectTransformUtility.CanvasWorldToScreen(rt, rt.TransformPoint(rt.rect.center));
        }

        static void SendEnter(Touch touch)
        {
            for (var t = touch.over.transform; t != null; t = t.parent)
            {
                ExecuteEvents.Execute(t.gameObject, touch.data, ExecuteEvents.pointerEnterHandler);
            }
        }

        static void SendExit(Touch touch)
        {
            if (touch.over != null)
            {
                for (var t = touch.over.transform; t != null; t = t.parent)
                {
                    ExecuteEvents.Execute(t.gameObject, touch.data, ExecuteEvents.pointerExitHandler);
                }
            }
        }
    }
}
