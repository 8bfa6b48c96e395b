// Stand-in for UnityEngine's IMGUI (GUI, GUIStyle, GUIContent, GUISkin, Event, GUIUtility), not the engine. Nothing is drawn.
// Host-facing: GUI.Click(label) queues a click for the next OnGUI pass: the first Button/Toggle whose text (or texture name)
// equals label, or SelectionGrid/Toolbar entry with that text, reports it; a click not matched in that pass is dropped.
// GUI.Type(key, text) queues typing: the first TextField whose control name (SetNextControlName), current text, or the text of
// the Label drawn just before it equals key (null key: any field) returns text; it waits until some field matches.
// GUI.LastLabels holds every text drawn (labels, buttons, fields, grid entries) in the last completed OnGUI pass.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft = 0, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal = 0, Bold, Italic, BoldAndItalic }
    public enum TextClipping { Overflow = 0, Clip = 1 }
    public enum ScaleMode { StretchToFill = 0, ScaleAndCrop = 1, ScaleToFit = 2 }
    public enum EventType
    {
        MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8,
        DragUpdated = 9, DragPerform = 10, Ignore = 11, Used = 12, ValidateCommand = 13, ExecuteCommand = 14, DragExited = 15, ContextClick = 16
    }

    public static class GUI
    {
        static readonly List<string> s_clicks = new List<string>(), s_passClicks = new List<string>(), s_labels = new List<string>();
        static readonly List<(string key, string text)> s_typed = new List<(string, string)>();
        static string s_nextName, s_focused = "", s_lastLabel;
        static bool s_inPass;
        public static IReadOnlyList<string> LastLabels { get; private set; } = new string[0];

        public static GUISkin skin { get; set; } = new GUISkin();
        public static Color color = Color.white, backgroundColor = Color.white, contentColor = Color.white;
        public static bool enabled = true, changed;
        public static int depth;
        public static string tooltip = "";

        public static void Click(string label) { s_clicks.Add(label ?? ""); }
        public static void Type(string key, string text) { s_typed.Add((key, text ?? "")); }

        internal static void BeginPass() { s_passClicks.AddRange(s_clicks); s_clicks.Clear(); s_labels.Clear(); s_inPass = true; s_lastLabel = null; Event.current = new Event { type = EventType.Repaint, mousePosition = Input.mousePosition }; }
        internal static void EndPass() { s_passClicks.Clear(); LastLabels = s_labels.ToArray(); s_inPass = false; s_nextName = null; }
        internal static void Reset() { s_clicks.Clear(); s_passClicks.Clear(); s_typed.Clear(); s_labels.Clear(); LastLabels = new string[0]; s_focused = ""; s_nextName = null; skin = new GUISkin(); color = backgroundColor = contentColor = Color.white; enabled = true; }

        static string Text(GUIContent c) { return c == null ? "" : !string.IsNullOrEmpty(c.text) ? c.text : c.image != null ? c.image.name : ""; }
        static string TakeName() { var n = s_nextName; s_nextName = null; return n; }
        static bool Clicked(string label)
        {
            s_labels.Add(label);
            var name = TakeName();
            if (!s_inPass || !enabled) return false;
            int i = s_passClicks.IndexOf(label);
            if (i < 0) return false;
            s_passClicks.RemoveAt(i); changed = true;
            if (name != null) s_focused = name;
            return true;
        }

        public static bool Button(Rect position, string text) { return Clicked(text ?? ""); }
        public static bool Button(Rect position, string text, GUIStyle style) { return Clicked(text ?? ""); }
        public static bool Button(Rect position, GUIContent content) { return Clicked(Text(content)); }
        public static bool Button(Rect position, GUIContent content, GUIStyle style) { return Clicked(Text(content)); }
        public static bool Button(Rect position, Texture image) { return Clicked(image != null ? image.name : ""); }
        public static bool Button(Rect position, Texture image, GUIStyle style) { return Clicked(image != null ? image.name : ""); }
        /// <summary>
        /// In Unity a repeat button stays true on every frame while it is held down. Here one
        /// queued click makes it true once, like a plain Button.
        /// </summary>
        public static bool RepeatButton(Rect position, string text) { return Clicked(text ?? ""); }

        static void Draw(string text) { TakeName(); s_labels.Add(text ?? ""); s_lastLabel = text; }
        public static void Label(Rect position, string text) { Draw(text); }
        public static void Label(Rect position, string text, GUIStyle style) { Draw(text); }
        public static void Label(Rect position, GUIContent content) { Draw(Text(content)); }
        public static void Label(Rect position, GUIContent content, GUIStyle style) { Draw(Text(content)); }
        public static void Label(Rect position, Texture image) { Draw(image != null ? image.name : ""); }
        public static void Box(Rect position, string text) { Draw(text); }
        public static void Box(Rect position, string text, GUIStyle style) { Draw(text); }
        public static void Box(Rect position, GUIContent content) { Draw(Text(content)); }
        public static void Box(Rect position, GUIContent content, GUIStyle style) { Draw(Text(content)); }
        public static void Box(Rect position, Texture image) { Draw(image != null ? image.name : ""); }
        public static void DrawTexture(Rect position, Texture image) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend = true, float imageAspect = 0f) { }

        public static string TextField(Rect position, string text) { return Field(text, -1); }
        public static string TextField(Rect position, string text, int maxLength) { return Field(text, maxLength); }
        public static string TextField(Rect position, string text, GUIStyle style) { return Field(text, -1); }
        public static string TextField(Rect position, string text, int maxLength, GUIStyle style) { return Field(text, maxLength); }
        public static string TextArea(Rect position, string text) { return Field(text, -1); }
        public static string TextArea(Rect position, string text, GUIStyle style) { return Field(text, -1); }
        public static string PasswordField(Rect position, string password, char maskChar) { return Field(password, -1); }
        static string Field(string text, int maxLength)
        {
            var name = TakeName();
            text = text ?? "";
            string label = s_lastLabel;
            s_lastLabel = null;
            if (s_inPass && enabled)
            {
                int i = s_typed.FindIndex(t => t.key == null || t.key == name || t.key == text || t.key == label);
                if (i >= 0)
                {
                    text = s_typed[i].text; s_typed.RemoveAt(i); changed = true;
                    if (maxLength >= 0 && text.Length > maxLength) text = text.Substring(0, maxLength);
                    if (name != null) s_focused = name;
                }
            }
            s_labels.Add(text);
            return text;
        }

        public static bool Toggle(Rect position, bool value, string text) { return Clicked(text ?? "") ? !value : value; }
        public static bool Toggle(Rect position, bool value, string text, GUIStyle style) { return Toggle(position, value, text); }
        public static bool Toggle(Rect position, bool value, GUIContent content) { return Toggle(position, value, Text(content)); }
        public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style) { return Toggle(position, value, Text(content)); }
        public static bool Toggle(Rect position, bool value, Texture image) { return Toggle(position, value, image != null ? image.name : ""); }

        static int Grid(int selected, string[] texts)
        {
            TakeName();
            int res = selected;
            for (int i = 0; i < texts.Length; i++)
            {
                s_labels.Add(texts[i] ?? "");
                int k = s_inPass && enabled ? s_passClicks.IndexOf(texts[i] ?? "") : -1;
                if (k >= 0 && res == selected) { s_passClicks.RemoveAt(k); res = i; changed = true; }
            }
            return res;
        }
        public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount) { return Grid(selected, texts); }
        public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount, GUIStyle style) { return Grid(selected, texts); }
        public static int SelectionGrid(Rect position, int selected, GUIContent[] content, int xCount) { return Grid(selected, content.Select(Text).ToArray()); }
        public static int SelectionGrid(Rect position, int selected, GUIContent[] content, int xCount, GUIStyle style) { return Grid(selected, content.Select(Text).ToArray()); }
        public static int SelectionGrid(Rect position, int selected, Texture[] images, int xCount) { return Grid(selected, images.Select(t => t != null ? t.name : "").ToArray()); }
        public static int SelectionGrid(Rect position, int selected, Texture[] images, int xCount, GUIStyle style) { return Grid(selected, images.Select(t => t != null ? t.name : "").ToArray()); }
        public static int Toolbar(Rect position, int selected, string[] texts) { return Grid(selected, texts); }
        public static int Toolbar(Rect position, int selected, string[] texts, GUIStyle style) { return Grid(selected, texts); }

        /// <summary>
        /// Scrollbars and sliders ignore input and always return the value they were given. In
        /// Unity, dragging them changes the value.
        /// </summary>
        public static float VerticalScrollbar(Rect position, float value, float size, float topValue, float bottomValue) { TakeName(); return value; }
        public static float VerticalScrollbar(Rect position, float value, float size, float topValue, float bottomValue, GUIStyle style) { TakeName(); return value; }
        public static float HorizontalScrollbar(Rect position, float value, float size, float leftValue, float rightValue) { TakeName(); return value; }
        public static float HorizontalScrollbar(Rect position, float value, float size, float leftValue, float rightValue, GUIStyle style) { TakeName(); return value; }
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) { TakeName(); return value; }
        public static float VerticalSlider(Rect position, float value, float topValue, float bottomValue) { TakeName(); return value; }

        public static void SetNextControlName(string name) { s_nextName = name; }
        /// <summary>
        /// Unity moves focus with mouse clicks and the keyboard. Here focus changes only through
        /// FocusControl, or when a queued Click or Type reaches a control named with
        /// SetNextControlName.
        /// </summary>
        public static string GetNameOfFocusedControl() { return s_focused ?? ""; }
        public static void FocusControl(string name) { s_focused = name ?? ""; }
        public static void BeginGroup(Rect position) { }
        public static void EndGroup() { }
    }

    public static class GUIUtility
    {
        public static int hotControl, keyboardControl;
        /// <summary>
        /// This stub always returns 0, whereas Unity gives a distinct ID to each control in a pass.
        /// </summary>
        public static int GetControlID(FocusType focus) { return 0; }
    }
    public enum FocusType { Native = 0, Keyboard = 1, Passive = 2 }

    public sealed class Event
    {
        public static Event current { get; set; } = new Event { type = EventType.Repaint };
        public EventType type;
        public Vector2 mousePosition, delta;
        public int button, clickCount;
        public KeyCode keyCode;
        public char character;
        public bool shift, control, alt, command;
        public bool isMouse { get { return type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseMove || type == EventType.MouseDrag; } }
        public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
        public EventType rawType { get { return type; } }
        public void Use() { type = EventType.Used; }
    }

    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int horizontal { get { return left + right; } }
        public int vertical { get { return top + bottom; } }
    }

    public class GUIContent
    {
        public string text = "", tooltip = "";
        public Texture image;
        public static GUIContent none { get { return new GUIContent(""); } }
        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(Texture image) { this.image = image; }
        public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
        public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
        public GUIContent(GUIContent src) { text = src.text; tooltip = src.tooltip; image = src.image; }
    }

    public class GUIStyleState
    {
        public Color textColor = Color.black;
        public Texture2D background;
    }

    public class GUIStyle
    {
        public string name = "";
        public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState(), focused = new GUIStyleState(),
            onNormal = new GUIStyleState(), onHover = new GUIStyleState(), onActive = new GUIStyleState(), onFocused = new GUIStyleState();
        public RectOffset margin = new RectOffset(), padding = new RectOffset(), border = new RectOffset(), overflow = new RectOffset();
        public TextAnchor alignment;
        public int fontSize;
        public FontStyle fontStyle;
        public bool wordWrap, richText = true, stretchWidth = true, stretchHeight;
        public TextClipping clipping;
        public float fixedWidth, fixedHeight;
        public Vector2 contentOffset;
        public static GUIStyle none { get { return new GUIStyle(); } }
        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            name = other.name; normal = Copy(other.normal); hover = Copy(other.hover); active = Copy(other.active); focused = Copy(other.focused);
            margin = Copy(other.margin); padding = Copy(other.padding); border = Copy(other.border); overflow = Copy(other.overflow);
            alignment = other.alignment; fontSize = other.fontSize; fontStyle = other.fontStyle; wordWrap = other.wordWrap; richText = other.richText;
            clipping = other.clipping; fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight; contentOffset = other.contentOffset;
        }
        static GUIStyleState Copy(GUIStyleState s) { return new GUIStyleState { textColor = s.textColor, background = s.background }; }
        static RectOffset Copy(RectOffset r) { return new RectOffset(r.left, r.right, r.top, r.bottom); }
        float LineHeight { get { return (fontSize > 0 ? fontSize : 13) * 1.25f; } }
        // Approximate metrics: 0.55 of the font size per character, 1.25 per line, plus padding.
        public Vector2 CalcSize(GUIContent content)
        {
            var lines = (content?.text ?? "").Split('\n');
            float w = lines.Max(l => l.Length) * (fontSize > 0 ? fontSize : 13) * 0.55f;
            return new Vector2(fixedWidth > 0 ? fixedWidth : w + padding.horizontal, fixedHeight > 0 ? fixedHeight : lines.Length * LineHeight + padding.vertical);
        }
        /// <summary>
        /// The width is ignored, so wordWrap never adds lines here, unlike Unity, which wraps the
        /// text to the given width.
        /// </summary>
        public float CalcHeight(GUIContent content, float width) { return CalcSize(content).y; }
    }

    public class GUISkin : Object
    {
        public GUIStyle box = Named("box"), button = Named("button"), toggle = Named("toggle"), label = Named("label"), textField = Named("textfield"),
            textArea = Named("textarea"), window = Named("window"), horizontalScrollbar = Named("horizontalscrollbar"),
            verticalScrollbar = Named("verticalscrollbar"), horizontalSlider = Named("horizontalslider"), verticalSlider = Named("verticalslider"),
            scrollView = Named("scrollview");
        public GUIStyle[] customStyles = new GUIStyle[0];
        static GUIStyle Named(string n) { return new GUIStyle { name = n, normal = new GUIStyleState { textColor = Color.white } }; }
        public GUIStyle FindStyle(string styleName)
        {
            foreach (var f in typeof(GUISkin).GetFields()) if (f.GetValue(this) is GUIStyle s && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
            return customStyles.FirstOrDefault(s => s.name == styleName);
        }
        public GUIStyle GetStyle(string styleName) { return FindStyle(styleName) ?? GUIStyle.none; }
    }
}
