// Stand-in for the Unity engine (UnityEngine.Input): keys, mouse and touches that the host sets for the coming frames.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        A = 97,
        B = 98,
        C = 99,
        D = 100,
        E = 101,
        F = 102,
        G = 103,
        H = 104,
        I = 105,
        J = 106,
        K = 107,
        L = 108,
        M = 109,
        N = 110,
        O = 111,
        P = 112,
        Q = 113,
        R = 114,
        S = 115,
        T = 116,
        U = 117,
        V = 118,
        W = 119,
        X = 120,
        Y = 121,
        Z = 122,
        Delete = 127,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        F1 = 282,
        F2 = 283,
        F3 = 284,
        F4 = 285,
        F5 = 286,
        F6 = 287,
        F7 = 288,
        F8 = 289,
        F9 = 290,
        F10 = 291,
        F11 = 292,
        F12 = 293,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325,
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4,
    }

    public enum TouchType
    {
        Direct = 0,
        Indirect = 1,
        Stylus = 2,
    }

    public struct Touch
    {
        public int fingerId { get; set; }

        public Vector2 position { get; set; }

        public Vector2 rawPosition { get; set; }

        public Vector2 deltaPosition { get; set; }

        public float deltaTime { get; set; }

        public int tapCount { get; set; }

        public TouchPhase phase { get; set; }

        public float pressure { get; set; }

        public TouchType type { get; set; }
    }

    public struct AccelerationEvent
    {
        public Vector3 acceleration { get; set; }

        public float deltaTime { get; set; }
    }

    public enum DeviceOrientation
    {
        Unknown = 0,
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        FaceUp = 5,
        FaceDown = 6,
    }

    public enum IMECompositionMode
    {
        Auto = 0,
        On = 1,
        Off = 2,
    }

    public class Compass
    {
    }

    public class Gyroscope
    {
    }

    /// <summary>
    /// Host side: PressKey / SetKey / SetMouse / SetTouches say what the coming frame sees; each frame start
    /// (PlayerLoop.RunFrame) turns it into the frame's state, with the Down/Up edges against the frame before.
    /// </summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> requested_ = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> pressOnce_ = new HashSet<KeyCode>();
        static HashSet<KeyCode> held_ = new HashSet<KeyCode>();
        static HashSet<KeyCode> previous_ = new HashSet<KeyCode>();
        static Touch[] pendingTouches_ = new Touch[0];
        static Touch[] touches_ = new Touch[0];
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

        /// <summary>Moves the mouse and holds or releases its buttons (0 left, 1 right, 2 middle) from the next frame on.</summary>
        public static void SetMouse(Vector3 position, bool leftHeld)
        {
            mousePosition = position;
            SetKey(KeyCode.Mouse0, leftHeld);
        }

        /// <summary>The touches that the next frame sees (only that frame).</summary>
        public static void SetTouches(params Touch[] touches)
        {
            pendingTouches_ = touches ?? new Touch[0];
        }

        internal static void BeginFrame()
        {
            previous_ = held_;
            held_ = new HashSet<KeyCode>(requested_);
            held_.UnionWith(pressOnce_);
            pressOnce_.Clear();
            touches_ = pendingTouches_;
            pendingTouches_ = new Touch[0];
        }

        internal static void Reset()
        {
            requested_.Clear();
            pressOnce_.Clear();
            held_ = new HashSet<KeyCode>();
            previous_ = new HashSet<KeyCode>();
            pendingTouches_ = new Touch[0];
            touches_ = new Touch[0];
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

        public static float GetAxis(string axisName)
        {
            return GetAxisRaw(axisName);
        }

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

        public static void ResetInputAxes()
        {
            requested_.Clear();
            held_.Clear();
            previous_.Clear();
        }
    }
}
