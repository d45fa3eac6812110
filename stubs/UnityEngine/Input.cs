// Stand-in for the Unity engine's input and screen (UnityEngine): fed by the host, one frame at a time.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt
    }

    public struct Touch
    {
        public Vector2 deltaPosition;
    }

    public static class Input
    {
        static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        static bool mouseHeld;
        static Vector2 mouseDelta;
        static List<Touch> touches = new List<Touch>();
        static float scroll;

        public static Vector3 mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        public static Vector3 acceleration;

        // The host holds these keys from the next frame on: GetKeyDown answers on the first frame of the hold.
        public static void Hold(IEnumerable<KeyCode> keys)
        {
            held = new HashSet<KeyCode>(keys);
            down = new HashSet<KeyCode>(held);
        }

        // The host drags with the left mouse button (a finger on a phone) by this much each frame, or lets go.
        public static void Drag(bool pressed, Vector2 delta)
        {
            mouseHeld = pressed;
            mouseDelta = pressed ? delta : Vector2.zero;
            touches.Clear();
            bool phone = Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
            if (pressed && phone) touches.Add(new Touch { deltaPosition = delta });
        }

        public static void Scroll(float amount) { scroll = amount; }

        internal static void EndFrame()
        {
            down.Clear();
            if (mouseHeld) mousePosition += (Vector3)mouseDelta;
        }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        /// <summary>
        /// Only button 0 can be pressed here: the right and middle buttons always give false.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch(int index) { return touches[index]; }

        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal": return Axis(KeyCode.D, KeyCode.RightArrow) - Axis(KeyCode.A, KeyCode.LeftArrow);
                case "Vertical": return Axis(KeyCode.W, KeyCode.UpArrow) - Axis(KeyCode.S, KeyCode.DownArrow);
                case "Mouse X": return mouseDelta.x;
                case "Mouse Y": return mouseDelta.y;
                case "Mouse ScrollWheel": return scroll;
            }
            throw new System.ArgumentException("Input Axis " + axisName + " is not setup.");
        }

        /// <summary>
        /// A held key counts as a full 1 at once and as 0 on release, with no sensitivity or
        /// gravity ramp. Unity's keyboard axes move smoothly toward those values instead.
        /// </summary>
        static float Axis(KeyCode a, KeyCode b) { return held.Contains(a) || held.Contains(b) ? 1f : 0f; }
    }

    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
    }

    public static class Cursor
    {
        public static bool visible = true;
    }
}
