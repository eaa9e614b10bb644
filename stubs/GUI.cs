// Stand-in for the Unity engine's immediate-mode GUI (UnityEngine.GUI, GUILayout, GUISkin): each
// control adds a line to the frame's screen instead of drawing. A Button or Toggle whose text
// matches a queued click is pressed in the next frame; a TextField or HorizontalSlider drawn after
// a Label whose text matches a queued entry returns that entry. OnGUI runs once a frame, as the
// repaint event.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public class GUISkin : Object
    {
    }

    public class GUILayoutOption
    {
    }

    public enum EventType
    {
        Repaint
    }

    public class Event
    {
        public static Event current = new Event();
        public EventType type = EventType.Repaint;
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        public static Color color = Color.white;
        public static GUISkin skin;

        /// <summary>What the last frame drew, a line a control.</summary>
        public static List<string> Drawn = new List<string>();
        static List<string> drawing = new List<string>();
        static string row;
        static readonly List<string> queuedClicks = new List<string>();
        static readonly List<string> clicks = new List<string>();
        static readonly List<KeyValuePair<string, string>> queuedEntries = new List<KeyValuePair<string, string>>();
        static readonly List<KeyValuePair<string, string>> entries = new List<KeyValuePair<string, string>>();
        static string armedEntry;

        public static void QueueClick(string text) { queuedClicks.Add(text); }

        public static void QueueEntry(string label, string value) { queuedEntries.Add(new KeyValuePair<string, string>(label, value)); }

        internal static void BeginFrame()
        {
            drawing = new List<string>();
            clicks.AddRange(queuedClicks);
            queuedClicks.Clear();
            entries.AddRange(queuedEntries);
            queuedEntries.Clear();
            armedEntry = null;
        }

        internal static void EndFrame()
        {
            foreach (string text in clicks) Debug.LogWarning("click: nothing drawn reads '" + text + "'");
            foreach (var entry in entries) Debug.LogWarning("set: no label reads '" + entry.Key + "'");
            clicks.Clear();
            entries.Clear();
            Drawn = drawing;
            color = Color.white;
        }

        internal static void Clear()
        {
            BeginFrame();
            clicks.Clear();
            entries.Clear();
            Drawn = drawing;
        }

        internal static void Add(string line)
        {
            if (color.r != 1f || color.g != 1f || color.b != 1f || color.a != 1f) line += " " + color;
            if (row != null) row += (row.Length > 0 ? " | " : "") + line;
            else drawing.Add(line);
        }

        internal static bool Pressed(string text) { return clicks.Remove(text); }

        internal static void BeginRow() { row = ""; }

        internal static void EndRow()
        {
            string line = row;
            row = null;
            drawing.Add(line);
        }

        internal static void Labelled(string text)
        {
            Add(text);
            int index = entries.FindIndex(e => e.Key == text);
            if (index < 0) return;
            armedEntry = entries[index].Value;
            entries.RemoveAt(index);
        }

        /// <summary>The queued entry for the last matching label, once, or null.</summary>
        internal static string Entry()
        {
            string value = armedEntry;
            armedEntry = null;
            return value;
        }

        public static void Label(Rect position, string text) { Labelled(text); }

        public static bool Button(Rect position, string text)
        {
            Add("[" + text + "]");
            return Pressed(text);
        }

        public static void DrawTexture(Rect position, Texture image) { Add("<texture>"); }

        /// <summary>
        /// This returns clientRect unchanged, whereas Unity returns the rect the window has moved
        /// to, for example after it is dragged.
        /// </summary>
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            Add("== " + text + " ==");
            func(id);
            return clientRect;
        }
    }

    public static class GUILayout
    {
        /// <summary>
        /// This gives an option that nothing here reads, so no width is limited, unlike Unity.
        /// </summary>
        public static GUILayoutOption MaxWidth(float width) { return new GUILayoutOption(); }

        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options)
        {
            return GUI.Window(id, screenRect, func, text);
        }

        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Button(new Rect(), text); }

        public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
        {
            GUI.Add((value ? "[x] " : "[ ] ") + text);
            return GUI.Pressed(text) ? !value : value;
        }

        public static void Label(string text, params GUILayoutOption[] options) { GUI.Labelled(text); }

        /// <summary>
        /// This adds nothing here, whereas Unity leaves a gap of that many pixels in the layout.
        /// </summary>
        public static void Space(float pixels) { }

        public static void BeginHorizontal(params GUILayoutOption[] options) { GUI.BeginRow(); }

        public static void EndHorizontal() { GUI.EndRow(); }

        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
        {
            string entry = GUI.Entry();
            if (entry != null) value = Mathf.Clamp(float.Parse(entry, CultureInfo.InvariantCulture), leftValue, rightValue);
            GUI.Add("<" + value.ToString(CultureInfo.InvariantCulture) + ">");
            return value;
        }

        public static string TextField(string text, params GUILayoutOption[] options)
        {
            text = GUI.Entry() ?? text;
            GUI.Add("<" + text + ">");
            return text;
        }
    }
}
