// Stand-in for Unity's UnityEngine.Input (what the host fed for this frame: keys, mouse button 0 and one touch) and Screen (size set by the host).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> fedKeys = new(), keys = new();
        static bool fedDown, fedUp, down, up, held;
        static Vector3 fedPosition;

        internal static void Feed(KeyCode key) => fedKeys.Add(key);
        internal static void Feed(Vector3 position, bool press)
        {
            fedPosition = position;
            if (press) fedDown = true; else fedUp = true;
        }

        internal static void BeginFrame()
        {
            keys.UnionWith(fedKeys);
            down = fedDown;
            up = fedUp;
            mousePosition = fedPosition;
            held = down && !up || held && !up;
            fedKeys.Clear();
            fedDown = fedUp = false;
        }

        internal static void EndFrame()
        {
            keys.Clear();
            down = up = false;
        }

        public static Vector3 mousePosition { get; private set; }
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        /// <summary>
        /// Only button 0 is modelled, so buttons 1 and 2 always read false, unlike Unity.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        /// <summary>
        /// A mouse press counts as one touch here, whereas Unity's Input counts only touchscreen
        /// contacts.
        /// </summary>
        public static int touchCount => down || up || held ? 1 : 0;
        public static Touch GetTouch(int index) => new Touch
        {
            position = mousePosition,
            phase = down ? TouchPhase.Began : up ? TouchPhase.Ended : TouchPhase.Stationary,
        };
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32 }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
    }
}
