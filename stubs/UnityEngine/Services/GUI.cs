// Engine stand-in: GUI for the OnGUI screens; each call is recorded as a line, taps and text come from the host. Not Unity's code; only what the game's scripts use.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Records each control as a kind, rectangle and text item instead of drawing it. Button
    /// reports a click only when the host queued a tap with exactly its text. The slider and grid
    /// return the value passed in, where Unity lets the user change it.
    /// </summary>
    public static class GUI
    {
        internal static List<StandIn.GuiItem> s_current = new List<StandIn.GuiItem>();
        internal static List<StandIn.GuiItem> s_last = new List<StandIn.GuiItem>();
        internal static readonly List<string> s_taps = new List<string>();
        internal static string s_text;

        public static bool enabled { get; set; } = true;
        public static int depth { get; set; }

        public static void Label(Rect position, string text)
        {
            Add("label", position, text);
        }

        public static bool Button(Rect position, string text)
        {
            Add("button", position, text);
            int i = s_taps.IndexOf(text ?? string.Empty);
            if (i < 0)
            {
                return false;
            }
            s_taps.RemoveAt(i);
            return true;
        }

        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
        {
            Add("slider", position, value.ToString("0.###", CultureInfo.InvariantCulture));
            return value;
        }

        public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount)
        {
            Add("grid", position, selected + " " + string.Join("|", texts ?? new string[0]));
            return selected;
        }

        public static string TextArea(Rect position, string text)
        {
            if (s_text != null)
            {
                text = s_text;
                s_text = null;
            }
            Add("textarea", position, text);
            return text;
        }


        public static void DrawTexture(Rect position, Texture image)
        {
            Add("texture", position, Object.IsNull(image) ? string.Empty : image.name);
        }

        static void Add(string kind, Rect r, string text)
        {
            s_current.Add(new StandIn.GuiItem(kind, r, text ?? string.Empty));
        }

        internal static void BeginFrame()
        {
            s_current = new List<StandIn.GuiItem>();
        }

        // After OnGUI: the frame's drawing becomes visible to the host; unused taps expire.
        internal static void EndFrame()
        {
            s_last = s_current;
            s_taps.Clear();
        }

        internal static void Reset()
        {
            s_current = new List<StandIn.GuiItem>();
            s_last = new List<StandIn.GuiItem>();
            s_taps.Clear();
            s_text = null;
        }
    }
}
