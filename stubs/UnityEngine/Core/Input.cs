// Stand-in for UnityEngine (Unity engine core): Input, reading the state the host sets. Not Unity's code; written from the game's calls.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_pendingDown = new HashSet<KeyCode>(), s_pendingUp = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>(), s_up = new HashSet<KeyCode>();
        static Vector3 s_mousePosition;
        static float s_pendingScroll, s_scroll;
        static string s_pendingString = "", s_string = "";

        public static Vector3 mousePosition { get { return s_mousePosition; } }
        /// <summary>
        /// The horizontal part is always 0 here, while Unity's mouseScrollDelta.x carries
        /// horizontal scrolling.
        /// </summary>
        public static Vector2 mouseScrollDelta { get { return new Vector2(0f, s_scroll); } }
        /// <summary>
        /// This holds only the characters of keys from Space to Tilde, with letters always lower
        /// case because Shift is ignored. It never holds '\b' or '\n', which Unity's inputString
        /// gives for Backspace and Return.
        /// </summary>
        public static string inputString { get { return s_string; } }

        public static bool GetKey(KeyCode key) { return s_held.Contains(key) || s_down.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_up.Contains(key); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        internal static void SetKey(KeyCode key, bool down)
        {
            if (down == s_held.Contains(key)) return;
            if (down)
            {
                s_held.Add(key);
                s_pendingDown.Add(key);
                // A character key also types its character (KeyCode's printable values are the characters).
                if (key >= KeyCode.Space && key <= KeyCode.Tilde) s_pendingString += (char)key;
            }
            else
            {
                s_held.Remove(key);
                s_pendingUp.Add(key);
            }
        }

        internal static void SetMousePosition(Vector3 position) { s_mousePosition = position; }
        internal static void SetScroll(float delta) { s_pendingScroll = delta; }

        internal static void BeginFrame()
        {
            Move(s_pendingDown, s_down);
            Move(s_pendingUp, s_up);
            s_scroll = s_pendingScroll;
            s_pendingScroll = 0f;
            s_string = s_pendingString;
            s_pendingString = "";
        }

        static void Move(HashSet<KeyCode> from, HashSet<KeyCode> to)
        {
            to.Clear();
            to.UnionWith(from);
            from.Clear();
        }

        internal static void Reset()
        {
            s_held.Clear();
            s_pendingDown.Clear();
            s_pendingUp.Clear();
            s_down.Clear();
            s_up.Clear();
            s_mousePosition = Vector3.zero;
            s_pendingScroll = s_scroll = 0f;
            s_pendingString = s_string = "";
        }
    }
}
