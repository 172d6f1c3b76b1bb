// Stand-in for UnityEngine's legacy Input, KeyCode, Touch and TouchPhase: reads keys and touches that the host sets, and the Input System's current mouse; Down/Up hold in the frame after the change.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        LeftControl = 306,
        LeftAlt = 308,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly Dictionary<KeyCode, int> downFrame = new Dictionary<KeyCode, int>();
        private static readonly Dictionary<KeyCode, int> upFrame = new Dictionary<KeyCode, int>();
        private static Touch[] touchList = new Touch[0];

        public static Vector3 mousePosition => InputSystem.Mouse.current?.position.ReadValue() ?? Vector2.zero;
        public static int touchCount => touchList.Length;

        public static Touch GetTouch(int index) => touchList[index];

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => downFrame.TryGetValue(key, out var f) && f == Time.frameCount;
        public static bool GetKeyUp(KeyCode key) => upFrame.TryGetValue(key, out var f) && f == Time.frameCount;

        public static bool GetMouseButton(int button) => MouseButton(button)?.isPressed == true;
        public static bool GetMouseButtonDown(int button) => MouseButton(button)?.wasPressedThisFrame == true;
        public static bool GetMouseButtonUp(int button) => MouseButton(button)?.wasReleasedThisFrame == true;

        /// <summary>
        /// Only buttons 0 and 1 are mapped; any other index, including 2, which Unity reads as the
        /// middle button, gives false here.
        /// </summary>
        private static InputSystem.Controls.ButtonControl MouseButton(int button)
            => button == 0 ? InputSystem.Mouse.current?.leftButton : button == 1 ? InputSystem.Mouse.current?.rightButton : null;

        public static bool touchSupported { get; set; }

        internal static void Reset()
        {
            touchSupported = false;
            held.Clear();
            downFrame.Clear();
            upFrame.Clear();
            touchList = new Touch[0];
        }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down ? !held.Add(key) : !held.Remove(key))
                return;
            (down ? downFrame : upFrame)[key] = Time.frameCount + 1;
        }

        public static void SetTouches(params Touch[] touches) => touchList = touches ?? new Touch[0];
    }
}
