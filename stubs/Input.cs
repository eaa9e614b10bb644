// Stand-in for the Unity engine's input (UnityEngine.Input, KeyCode): the host queues key presses,
// each held for a number of frames (GetKeyDown true on the first), and sets axis values, which
// stay until set again.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, Delete,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        UpArrow, DownArrow, RightArrow, LeftArrow, LeftShift, RightShift, LeftControl, RightControl
    }

    public static class Input
    {
        static readonly List<KeyValuePair<KeyCode, int>> queued = new List<KeyValuePair<KeyCode, int>>();
        static readonly Dictionary<KeyCode, int> held = new Dictionary<KeyCode, int>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        /// <summary>Presses the key from the next frame on, for the given number of frames.</summary>
        public static void QueueKey(KeyCode key, int frames) { queued.Add(new KeyValuePair<KeyCode, int>(key, frames)); }

        public static void SetAxis(string name, float value) { axes[name] = value; }

        public static bool GetKey(KeyCode key) { return held.ContainsKey(key); }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

        public static float GetAxis(string name)
        {
            float value;
            return axes.TryGetValue(name, out value) ? value : 0f;
        }

        internal static void BeginFrame()
        {
            foreach (var press in queued)
            {
                held[press.Key] = press.Value;
                down.Add(press.Key);
            }
            queued.Clear();
        }

        internal static void EndFrame()
        {
            down.Clear();
            foreach (KeyCode key in held.Keys.ToList())
            {
                if (--held[key] <= 0) held.Remove(key);
            }
        }

        internal static void Clear()
        {
            queued.Clear();
            held.Clear();
            down.Clear();
            axes.Clear();
        }
    }
}
