// Stand-in for UnityEngine (Unity engine core): the legacy Input manager, read from a host-side keyboard and mouse state that the Player and tests set.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Delete = 127,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        KeypadEnter = 271,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        RightAlt = 307,
        LeftAlt = 308,
        RightCommand = 309,
        LeftCommand = 310,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325
    }

    public static class Input
    {
        // A key or button pressed (released) between frames reads as down (up) during the next frame.
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly Dictionary<KeyCode, int> downFrame = new Dictionary<KeyCode, int>();
        static readonly Dictionary<KeyCode, int> upFrame = new Dictionary<KeyCode, int>();
        static Vector3 position, lastFramePosition;
        static int positionFrame;
        static float scroll;
        static int scrollFrame = -1;

        public static Vector3 mousePosition => position;
        public static bool anyKey => held.Count > 0;

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => downFrame.TryGetValue(key, out var f) && f == Time.frameCount;
        public static bool GetKeyUp(KeyCode key) => upFrame.TryGetValue(key, out var f) && f == Time.frameCount;
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        // The default Input Manager's buttons.
        public static bool GetButtonDown(string buttonName)
        {
            switch (buttonName)
            {
                case "Submit": return GetKeyDown(KeyCode.Return) || GetKeyDown(KeyCode.KeypadEnter);
                case "Cancel": return GetKeyDown(KeyCode.Escape);
                // Any other name, such as Fire1 or Jump, gives false in this stub, unlike Unity,
                // which reads the keys the Input Manager binds to the button and throws for a
                // button that is not set up.
                default: return false;
            }
        }

        // Mouse axes are the pointer's move since the last frame at the default sensitivity of 0.1.
        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Mouse X": return positionFrame == Time.frameCount ? (position.x - lastFramePosition.x) * 0.1f : 0f;
                case "Mouse Y": return positionFrame == Time.frameCount ? (position.y - lastFramePosition.y) * 0.1f : 0f;
                case "Mouse ScrollWheel": return scrollFrame == Time.frameCount ? scroll : 0f;
                // Horizontal, Vertical and any other axis give 0 in this stub, unlike Unity, which
                // reads their bound keys and throws for an axis that is not set up.
                default: return 0f;
            }
        }

        // ---- host side (not Unity API) ----

        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed ? held.Add(key) : held.Remove(key))
                (pressed ? downFrame : upFrame)[key] = Time.frameCount + 1;
        }

        public static void SetMouseButton(int button, bool pressed) => SetKey(KeyCode.Mouse0 + button, pressed);

        public static void SetMousePosition(Vector3 screenPosition)
        {
            if (positionFrame != Time.frameCount + 1)
                lastFramePosition = position;
            positionFrame = Time.frameCount + 1;
            position = screenPosition;
        }

        public static void SetMouseScroll(float delta)
        {
            scroll = delta;
            scrollFrame = Time.frameCount + 1;
        }

        internal static void Reset()
        {
            held.Clear();
            downFrame.Clear();
            upFrame.Clear();
            position = lastFramePosition = Vector3.zero;
            positionFrame = 0;
            scrollFrame = -1;
        }
    }
}
