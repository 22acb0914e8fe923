// A plain stand-in for the Unity engine's IMGUI (GUI, GUIStyle, GUISkin, Event, Texture2D, ...),
// written for this project's scripts from what they call; it is not the engine's code. Nothing is
// rendered: a Repaint pass records the texts drawn with their screen rectangles (GUIHost.Items),
// a MouseDown pass lets one button or slider take the click, and texture pixels stay in memory.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Repaint, MouseDown and ScrollWheel passes are driven from GUIHost, which resets GUI state
    /// before each script's OnGUI. GUI keeps a stack of open groups and scroll views, each holding
    /// a content origin and a visible area. Draw uses that stack and GUI.matrix to turn local
    /// rectangles into recorded screen rectangles. TakeClick and BeginScrollView run the same
    /// mapping in reverse to test the mouse position. Texture2D and GUIStyle only hold values,
    /// apart from the height estimate.
    /// </summary>
    public enum TextureFormat { ARGB32, RGBA32 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }
    public enum EventType { MouseDown, MouseUp, MouseMove, MouseDrag, KeyDown, KeyUp, ScrollWheel, Repaint, Layout, Ignore, Used }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
    }

    public class Texture2D : Texture
    {
        Color[] pixels;
        static Texture2D white;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = Math.Max(0, width);
            this.height = Math.Max(0, height);
            pixels = new Color[this.width * this.height];
        }

        // A 4x4 white texture, made once (again if it was destroyed).
        public static Texture2D whiteTexture
        {
            get
            {
                if (white == null)
                {
                    white = new Texture2D(4, 4);
                    for (int i = 0; i < white.pixels.Length; i++) white.pixels[i] = Color.white;
                }
                return white;
            }
        }

        public void SetPixel(int x, int y, Color color)
        {
            // Coordinates outside the texture are ignored here, whereas Unity clamps or repeats
            // them according to wrapMode.
            if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color;
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null) throw new ArgumentNullException(nameof(colors));
            int n = Math.Min(colors.Length, pixels.Length);
            for (int i = 0; i < n; i++)
            {
                Color32 c = colors[i];
                pixels[i] = new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
            }
        }

        // Pixels are only kept in memory, so there is nothing to upload.
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
    }

    public class Font : Object { }

    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom)
        { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        internal RectOffset Copy() => new RectOffset(left, right, top, bottom);
    }

    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor = Color.black;
        internal GUIStyleState Copy() => new GUIStyleState { background = background, textColor = textColor };
    }

    public class GUIContent
    {
        public string text;
        public GUIContent(string text) { this.text = text; }
        public static GUIContent none { get; } = new GUIContent("");
    }

    public class GUIStyle
    {
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public bool wordWrap;
        public Font font;
        public Vector2 contentOffset;
        public RectOffset padding = new RectOffset(), border = new RectOffset();
        public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(),
            active = new GUIStyleState(), focused = new GUIStyleState(),
            onNormal = new GUIStyleState(), onHover = new GUIStyleState(),
            onActive = new GUIStyleState(), onFocused = new GUIStyleState();

        public GUIStyle() { }

        // Copies every setting; the states and offsets are new objects, not shared with the other.
        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment;
            wordWrap = other.wordWrap; font = other.font; contentOffset = other.contentOffset;
            padding = other.padding?.Copy() ?? new RectOffset();
            border = other.border?.Copy() ?? new RectOffset();
            normal = CopyState(other.normal); hover = CopyState(other.hover);
            active = CopyState(other.active); focused = CopyState(other.focused);
            onNormal = CopyState(other.onNormal); onHover = CopyState(other.onHover);
            onActive = CopyState(other.onActive); onFocused = CopyState(other.onFocused);
        }

        static GUIStyleState CopyState(GUIStyleState s) => s?.Copy() ?? new GUIStyleState();

        // A plain estimate: lines of fontSize * 1.2, characters about 0.55 * fontSize wide,
        // wrapped by character count when wordWrap is on; padding added.
        public float CalcHeight(GUIContent content, float width)
        {
            float size = fontSize > 0 ? fontSize : 13f;
            float lineHeight = (float)Math.Ceiling(size * 1.2f);
            int pad = padding == null ? 0 : padding.left + padding.right;
            int perLine = Math.Max(1, (int)((width - pad) / (size * 0.55f)));
            int lines = 0;
            foreach (string part in (content?.text ?? "").Split('\n'))
                lines += wordWrap && part.Length > perLine ? (part.Length + perLine - 1) / perLine : 1;
            return lines * lineHeight + (padding == null ? 0 : padding.top + padding.bottom);
        }
    }

    public class GUISkin : Object
    {
        public GUIStyle label = Make(TextAnchor.UpperLeft, true, new RectOffset(2, 2, 1, 2));
        public GUIStyle button = Make(TextAnchor.MiddleCenter, false, new RectOffset(6, 6, 3, 3));
        public GUIStyle box = Make(TextAnchor.UpperCenter, false, new RectOffset(4, 4, 4, 4));
        public GUIStyle verticalScrollbar = new GUIStyle(), verticalScrollbarThumb = new GUIStyle();

        static GUIStyle Make(TextAnchor anchor, bool wrap, RectOffset padding)
        {
            var s = new GUIStyle { alignment = anchor, wordWrap = wrap, padding = padding };
            s.normal.textColor = s.hover.textColor = s.active.textColor = s.focused.textColor = new Color(0.9f, 0.9f, 0.9f, 1f);
            return s;
        }
    }

    public class Event
    {
        public static Event current { get; set; } = new Event();
        public EventType type { get; set; } = EventType.Layout;
        public Vector2 mousePosition { get; set; }
        public Vector2 delta { get; set; }
        public void Use() { type = EventType.Used; }
    }

    public class ScreenItem
    {
        public string Kind;   // "label", "button", "box" or "slider"
        public string Text;
        public Rect Rect;     // screen rectangle
        public bool Enabled;  // GUI.enabled when it was drawn
    }

    public static class GUIHost
    {
        public static List<ScreenItem> Items { get; private set; } = new List<ScreenItem>();
        public static int Textures { get; internal set; }

        // Starts one pass over all OnGUI methods; a Repaint pass starts a new record.
        public static void BeginPass(EventType type, Vector2 screenPoint, Vector2 delta = default(Vector2))
        {
            Event.current = new Event { type = type, mousePosition = screenPoint, delta = delta };
            if (type == EventType.Repaint)
            {
                Items = new List<ScreenItem>();
                Textures = 0;
            }
        }

        // Called before each script's OnGUI: every OnGUI starts from a clean GUI state.
        public static void BeforeOnGUI() => GUI.ResetState();

        internal static void Record(string kind, string text, Rect rect, bool enabled) =>
            Items.Add(new ScreenItem { Kind = kind, Text = text, Rect = rect, Enabled = enabled });
    }

    public static class GUI
    {
        // One open group or scroll view: where its content's origin lies and the visible area,
        // both in the space before GUI.matrix.
        struct Clip { public float ox, oy; public Rect area; }

        static readonly List<Clip> clips = new List<Clip>();
        static GUISkin defaultSkin, currentSkin;

        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static Color color { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        /// <summary>
        /// The value is stored but never read in this stub, whereas Unity uses it to order the
        /// OnGUI calls of several scripts.
        /// </summary>
        public static int depth { get; set; }

        public static GUISkin skin
        {
            get => currentSkin ?? (currentSkin = defaultSkin ?? (defaultSkin = new GUISkin()));
            set => currentSkin = value;
        }

        internal static void ResetState()
        {
            matrix = Matrix4x4.identity;
            color = contentColor = Color.white;
            enabled = true;
            currentSkin = null;
            clips.Clear();
        }

        static bool Repainting => Event.current != null && Event.current.type == EventType.Repaint;

        /// <summary>
        /// The style argument is ignored and only the text and rectangle are recorded, whereas
        /// Unity draws the label with that style.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style) => Draw("label", position, text);
        public static void Label(Rect position, GUIContent content, GUIStyle style) => Draw("label", position, content?.text);

        public static void Box(Rect position, string text) => Box(position, text, skin.box);
        public static void Box(Rect position, GUIContent content, GUIStyle style) => Box(position, content?.text, style);
        public static void Box(Rect position, string text, GUIStyle style)
        {
            if (Repainting && style != null && style.normal != null && style.normal.background != null) GUIHost.Textures++;
            Draw("box", position, text);
        }

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            Draw("button", position, text);
            // This returns true on the MouseDown pass whose click lands on the rectangle, whereas
            // Unity's button returns true only when the mouse is released over it after being
            // pressed there.
            return TakeClick(position, out _);
        }

        public static void DrawTexture(Rect position, Texture image) => DrawTexture(position, image, ScaleMode.StretchToFill, true);
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend)
        {
            // Nothing is drawn here; the call only counts the image in GUIHost.Textures during
            // Repaint, whereas Unity draws it with the given scale mode and blending.
            if (Repainting && image != null) GUIHost.Textures++;
        }

        // The click sets the value linearly from the click's x across the rectangle.
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
        {
            value = Math.Clamp(value, Math.Min(leftValue, rightValue), Math.Max(leftValue, rightValue));
            // Only a MouseDown sets the value here; MouseDrag is not handled, whereas in Unity
            // dragging the thumb keeps changing the value.
            if (TakeClick(position, out Vector2 p))
            {
                float t = position.width > 0 ? Math.Clamp((p.x - position.x) / position.width, 0f, 1f) : 0f;
                value = leftValue + (rightValue - leftValue) * t;
            }
            Draw("slider", position, value.ToString("0.00", CultureInfo.InvariantCulture));
            return value;
        }

        public static void BeginGroup(Rect position) => Push(position, 0f, 0f);
        public static void EndGroup() => Pop();

        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) =>
            BeginScrollView(position, scrollPosition, viewRect, false, false);

        // No dragging or scrollbars: the content is offset by -scrollPosition, and a ScrollWheel
        // event over the visible area moves it down by 20 points a line (up for negative lines).
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect,
            bool alwaysShowHorizontal, bool alwaysShowVertical)
        {
            Event e = Event.current;
            if (e != null && e.type == EventType.ScrollWheel && ToLocal(e.mousePosition, out Vector2 p) && Inside(position, p.x, p.y))
            {
                scrollPosition.y = Math.Clamp(scrollPosition.y + e.delta.y * 20f, 0f, Math.Max(0f, viewRect.height - position.height));
                e.Use();
            }
            Push(position, scrollPosition.x + viewRect.x, scrollPosition.y + viewRect.y);
            return scrollPosition;
        }

        public static void EndScrollView() => Pop();

        static void Push(Rect position, float scrollX, float scrollY)
        {
            float ox = 0f, oy = 0f;
            if (clips.Count > 0) { ox = clips[clips.Count - 1].ox; oy = clips[clips.Count - 1].oy; }
            var abs = new Rect(position.x + ox, position.y + oy, position.width, position.height);
            Rect area = clips.Count > 0 ? Intersect(clips[clips.Count - 1].area, abs) : abs;
            clips.Add(new Clip { ox = abs.x - scrollX, oy = abs.y - scrollY, area = area });
        }

        static void Pop()
        {
            if (clips.Count > 0) clips.RemoveAt(clips.Count - 1);
        }

        // A text wholly outside the visible area of the open groups and scroll views is not recorded.
        static void Draw(string kind, Rect position, string text)
        {
            if (!Repainting || string.IsNullOrEmpty(text)) return;
            if (clips.Count > 0)
            {
                Clip c = clips[clips.Count - 1];
                Rect seen = Intersect(c.area, new Rect(position.x + c.ox, position.y + c.oy, position.width, position.height));
                if (seen.width <= 0f || seen.height <= 0f) return;
            }
            GUIHost.Record(kind, text, ToScreen(position), enabled);
        }

        // True (and the event used) when this MouseDown pass's click lands on the rectangle.
        static bool TakeClick(Rect position, out Vector2 local)
        {
            local = default(Vector2);
            Event e = Event.current;
            if (e == null || e.type != EventType.MouseDown || !enabled) return false;
            if (!ToLocal(e.mousePosition, out local) || !Inside(position, local.x, local.y)) return false;
            e.Use();
            return true;
        }

        static Rect ToScreen(Rect r)
        {
            float ox = 0f, oy = 0f;
            if (clips.Count > 0) { ox = clips[clips.Count - 1].ox; oy = clips[clips.Count - 1].oy; }
            Matrix4x4 m = matrix;
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            for (int i = 0; i < 4; i++)
            {
                Vector3 p = m.MultiplyPoint3x4(new Vector3(r.x + ox + (i % 2) * r.width, r.y + oy + (i / 2) * r.height, 0f));
                minX = Math.Min(minX, p.x); maxX = Math.Max(maxX, p.x);
                minY = Math.Min(minY, p.y); maxY = Math.Max(maxY, p.y);
            }
            return new Rect(minX, minY, maxX - minX, maxY - minY);
        }

        // Maps a screen point back through GUI.matrix and the open groups and scroll views; false
        // when it falls outside the innermost one's visible area.
        static bool ToLocal(Vector2 screen, out Vector2 local)
        {
            Vector3 p = matrix.inverse.MultiplyPoint3x4(new Vector3(screen.x, screen.y, 0f));
            local = new Vector2(p.x, p.y);
            if (clips.Count == 0) return true;
            Clip c = clips[clips.Count - 1];
            if (!Inside(c.area, p.x, p.y)) return false;
            local = new Vector2(p.x - c.ox, p.y - c.oy);
            return true;
        }

        static bool Inside(Rect r, float x, float y)
        {
            float x0 = Math.Min(r.x, r.x + r.width), x1 = Math.Max(r.x, r.x + r.width);
            float y0 = Math.Min(r.y, r.y + r.height), y1 = Math.Max(r.y, r.y + r.height);
            return x >= x0 && x < x1 && y >= y0 && y < y1;
        }

        static Rect Intersect(Rect a, Rect b)
        {
            float x0 = Math.Max(a.x, b.x), y0 = Math.Max(a.y, b.y);
            float x1 = Math.Min(a.x + a.width, b.x + b.width), y1 = Math.Min(a.y + a.height, b.y + b.height);
            return new Rect(x0, y0, Math.Max(0f, x1 - x0), Math.Max(0f, y1 - y0));
        }
    }
}
