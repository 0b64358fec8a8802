// Stand-in for the Unity engine (UnityEngine.Input): keys, mouse and touches that the host sets for the coming frames.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27,
        A = 97,
        D = 100,
        S = 115,
        W = 119,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        F1 = 282,
        F2 = 283,
        F3 = 284,
        F4 = 285,
        F5 = 286,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325,
    }

    /// <summary>
    /// Unity's TouchPhase also has Canceled = 4.
    /// </summary>
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
    }

    public enum TouchType
    {
    }

    public struct Touch
    {
    }

    public struct AccelerationEvent
    {
    }

    public enum DeviceOrientation
    {
    }

    public enum IMECompositionMode
    {
    }

    public class Compass
    {
    }

    public class Gyroscope
    {
    }

    /// <summary>
    /// Host side: PressKey / SetKey say what the coming frame sees; each frame start
    /// (PlayerLoop.RunFrame) turns it into the frame's state, with the Down/Up edges against the frame before.
    /// </summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> requested_ = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> pressOnce_ = new HashSet<KeyCode>();
        static HashSet<KeyCode> held_ = new HashSet<KeyCode>();
        static HashSet<KeyCode> previous_ = new HashSet<KeyCode>();
        static readonly Touch[] touches_ = new Touch[0];
        static readonly Compass compass_ = new Compass();
        static readonly Gyroscope gyro_ = new Gyroscope();

        // ---- host side ----

        /// <summary>The key is down in the next frame and up in the frame after.</summary>
        public static void PressKey(KeyCode key)
        {
            pressOnce_.Add(key);
        }

        /// <summary>Holds (true) or releases (false) a key from the next frame on.</summary>
        public static void SetKey(KeyCode key, bool held)
        {
            if (held)
            {
                requested_.Add(key);
            }
            else
            {
                requested_.Remove(key);
            }
        }

        internal static void BeginFrame()
        {
            previous_ = held_;
            held_ = new HashSet<KeyCode>(requested_);
            held_.UnionWith(pressOnce_);
            pressOnce_.Clear();
        }

        internal static void Reset()
        {
            requested_.Clear();
            pressOnce_.Clear();
            held_ = new HashSet<KeyCode>();
            previous_ = new HashSet<KeyCode>();
            mousePosition = Vector3.zero;
        }

        // ---- Unity's API ----

        public static Vector3 acceleration { get; set; }

        public static int accelerationEventCount
        {
            get { return 0; }
        }

        public static AccelerationEvent[] accelerationEvents
        {
            get { return new AccelerationEvent[0]; }
        }

        public static AccelerationEvent GetAccelerationEvent(int index)
        {
            return accelerationEvents[index];
        }

        public static bool anyKey
        {
            get { return held_.Count > 0; }
        }

        public static bool anyKeyDown
        {
            get
            {
                foreach (var k in held_)
                {
                    if (!previous_.Contains(k))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public static Compass compass
        {
            get { return compass_; }
        }

        public static Gyroscope gyro
        {
            get { return gyro_; }
        }

        public static bool compensateSensors { get; set; }

        public static Vector2 compositionCursorPos { get; set; }

        public static string compositionString
        {
            get { return ""; }
        }

        public static DeviceOrientation deviceOrientation { get; set; }

        public static IMECompositionMode imeCompositionMode { get; set; }

        public static bool imeIsSelected
        {
            get { return false; }
        }

        public static string inputString
        {
            get { return ""; }
        }

        public static Vector3 mousePosition { get; set; }

        public static bool mousePresent
        {
            get { return true; }
        }

        public static Vector2 mouseScrollDelta
        {
            get { return Vector2.zero; }
        }

        public static bool multiTouchEnabled { get; set; } = true;

        public static bool simulateMouseWithTouches { get; set; } = true;

        public static bool touchSupported
        {
            get { return true; }
        }

        public static int touchCount
        {
            get { return touches_.Length; }
        }

        public static Touch[] touches
        {
            get { return (Touch[])touches_.Clone(); }
        }

        public static Touch GetTouch(int index)
        {
            return touches_[index];
        }

        public static bool GetKey(KeyCode key)
        {
            return held_.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return held_.Contains(key) && !previous_.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return !held_.Contains(key) && previous_.Contains(key);
        }

        static KeyCode MouseKey(int button)
        {
            return KeyCode.Mouse0 + button;
        }

        public static bool GetMouseButton(int button)
        {
            return GetKey(MouseKey(button));
        }

        public static bool GetMouseButtonDown(int button)
        {
            return GetKeyDown(MouseKey(button));
        }

        public static bool GetMouseButtonUp(int button)
        {
            return GetKeyUp(MouseKey(button));
        }

        /// <summary>
        /// There is no smoothing here: Unity's GetAxis eases toward the raw value using the axis's
        /// sensitivity and gravity, while this returns GetAxisRaw unchanged.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            return GetAxisRaw(axisName);
        }

        /// <summary>
        /// Only Horizontal and Vertical are mapped, to the arrows and WASD; any other name gives 0,
        /// where Unity throws an ArgumentException for an axis not set up in its Input Manager.
        /// </summary>
        public static float GetAxisRaw(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal":
                    return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1f : 0f);
                case "Vertical":
                    return (GetKey(KeyCode.UpArrow) || GetKey(KeyCode.W) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) || GetKey(KeyCode.S) ? 1f : 0f);
                default:
                    return 0f;
            }
        }

        /// <summary>
        /// Only Fire1 is known here, as mouse button 0; Unity's default Fire1 also includes left
        /// Ctrl, and an undefined button name throws there rather than giving false.
        /// </summary>
        public static bool GetButton(string buttonName)
        {
            return buttonName == "Fire1" && GetMouseButton(0);
        }

        public static bool GetButtonDown(string buttonName)
        {
            return buttonName == "Fire1" && GetMouseButtonDown(0);
        }

        public static string[] GetJoystickNames()
        {
            return new string[0];
        }

        /// <summary>
        /// Unity zeroes input for one frame only, while this also clears requested_, so keys held
        /// with SetKey stay released until set again.
        /// </summary>
        public static void ResetInputAxes()
        {
            requested_.Clear();
            held_.Clear();
            previous_.Clear();
        }
    }
}
