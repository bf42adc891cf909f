// Stand-in for XEL's GUI style (the engine library XEL can't be had): a set of named rules (layout,
// text, colours and any value the game stores); a control's cascaded style is the theme's matching
// rules with its own on top.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XEL.GUI.Controls;

namespace XEL.GUI
{
    public class Style
    {
        private readonly Dictionary<string, object> rules = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Action<object, object>> events = new Dictionary<string, Action<object, object>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Bumped on every change of any style, so cached cascades know to rebuild.</summary>
        internal static int Version;

        public object this[string name]
        {
            get { return Get(name); }
            set { Set(name, value); }
        }

        public object Get(string name)
        {
            object value;
            return rules.TryGetValue(name, out value) ? value : null;
        }

        public T GetAs<T>(string name)
        {
            object value = Get(name);
            if (value is T) return (T)value;
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T)) && !typeof(T).IsEnum)
            {
                try { return (T)Convert.ChangeType(value, typeof(T)); }
                catch (FormatException) { }
                catch (InvalidCastException) { }
            }
            return default(T);
        }

        public bool HasRule(string name) { return rules.ContainsKey(name); }

        public void Set(string name, object value)
        {
            rules[name] = value;
            Version++;
        }

        /// <summary>Gives a rule that no style gave, without counting it as a change.</summary>
        internal void Default(string name, object value)
        {
            if (!rules.ContainsKey(name)) rules[name] = value;
        }

        public void RemoveRule(string name)
        {
            if (rules.Remove(name)) Version++;
        }

        /// <summary>A named action kept with the style; InvokeEvent runs it with the style and the name.</summary>
        public void SetEvent(string name, Action<object, object> action) { events[name] = action; }

        public void InvokeEvent(string name)
        {
            Action<object, object> action;
            if (events.TryGetValue(name, out action)) action(this, name);
        }

        /// <summary>Copies every rule of another style over this one's.</summary>
        internal void Apply(Style other)
        {
            foreach (var rule in other.rules) rules[rule.Key] = rule.Value;
            foreach (var e in other.events) events[e.Key] = e.Value;
        }

        private T Rule<T>(string name, T fallback)
        {
            return HasRule(name) ? GetAs<T>(name) : fallback;
        }

        // Layout
        public Scalar X { get { return Rule("x", Scalar.Zero); } set { Set("x", value); } }
        public Scalar Y { get { return Rule("y", Scalar.Zero); } set { Set("y", value); } }
        public Scalar Width { get { return Rule("width", Scalar.Zero); } set { Set("width", value); } }
        public Scalar Height { get { return Rule("height", Scalar.Zero); } set { Set("height", value); } }
        public Scalar2 Location { get { return new Scalar2(X, Y); } set { X = value.X; Y = value.Y; } }
        public Scalar2 Size { get { return new Scalar2(Width, Height); } set { Width = value.X; Height = value.Y; } }
        public ScalarRectangle Rectangle
        {
            get { return new ScalarRectangle(X, Y, Width, Height); }
            set { X = value.X; Y = value.Y; Width = value.Width; Height = value.Height; }
        }
        public Scalar4 Padding { get { return Rule("padding", Scalar4.Zero); } set { Set("padding", value); } }
        public Scalar4 Margin { get { return Rule("margin", Scalar4.Zero); } set { Set("margin", value); } }
        public int ScrollY { get { return Rule("scroll-y", 0); } set { Set("scroll-y", value); } }

        /// <summary>The overflow of both axes: an OverflowMode, or a Pair of them (X, Y).</summary>
        public object Overflow
        {
            get { return Get("overflow"); }
            set
            {
                Set("overflow", value);
                if (value is OverflowMode) { OverflowX = (OverflowMode)value; OverflowY = (OverflowMode)value; }
                Pair<OverflowMode> pair = value as Pair<OverflowMode>;
                if (pair != null) { OverflowX = pair.X; OverflowY = pair.Y; }
            }
        }
        public OverflowMode OverflowX { get { return Rule("overflow-x", OverflowMode.Visible); } set { Set("overflow-x", value); } }
        public OverflowMode OverflowY { get { return Rule("overflow-y", OverflowMode.Visible); } set { Set("overflow-y", value); } }

        // Behaviour
        public bool Visible { get { return Rule("visible", true); } set { Set("visible", value); } }
        public bool Enabled { get { return Rule("enabled", true); } set { Set("enabled", value); } }
        public bool Focusable { get { return Rule("focusable", false); } set { Set("focusable", value); } }
        public bool MouseThrough { get { return Rule("mouse-through", false); } set { Set("mouse-through", value); } }
        public bool Draggable { get { return Rule("draggable", false); } set { Set("draggable", value); } }
        public bool DragMove { get { return Rule("drag-move", false); } set { Set("drag-move", value); } }
        public bool Selectable { get { return Rule("selectable", false); } set { Set("selectable", value); } }
        public SelectionMode SelectionMode { get { return Rule("selection-mode", SelectionMode.None); } set { Set("selection-mode", value); } }
        public float NumValue { get { return Rule("num-value", 0f); } set { Set("num-value", value); } }
        public int NumMin { get { return Rule("num-min", 0); } set { Set("num-min", value); } }
        public int NumMax { get { return Rule("num-max", 1); } set { Set("num-max", value); } }

        // Text
        public string TextValue { get { return GetAs<string>("text-value"); } set { Set("text-value", value); } }
        public FontDescriptor Font { get { return GetAs<FontDescriptor>("font"); } set { Set("font", value); } }
        public int FontSize { get { return Rule("font-size", Font != null ? Font.Size : 12); } set { Set("font-size", value); } }
        public FontStyle FontStyle { get { return Rule("font-style", Font != null ? Font.Style : FontStyle.Regular); } set { Set("font-style", value); } }
        public float TextScale { get { return Rule("text-scale", 1f); } set { Set("text-scale", value); } }
        public bool TextWrap { get { return Rule("text-wrap", false); } set { Set("text-wrap", value); } }
        public HorizontalAlign TextAlign { get { return Rule("text-align", HorizontalAlign.Left); } set { Set("text-align", value); } }
        public VerticalAlign TextAlignVert { get { return Rule("text-align-vert", VerticalAlign.Top); } set { Set("text-align-vert", value); } }
        public IColor TextColor { get { return GetAs<IColor>("text-color"); } set { Set("text-color", value); } }
        public TextShadow TextShadow { get { return GetAs<TextShadow>("text-shadow"); } set { Set("text-shadow", value); } }
        public IColor TextShadowColor { get { return GetAs<IColor>("text-shadow-color"); } set { Set("text-shadow-color", value); } }

        /// <summary>The font the text is measured with (the cascaded font, else GUIManager.DefaultFont).</summary>
        public TextInfo Text { get { return new TextInfo(this); } }

        // Looks
        public object Background { get { return Get("background"); } set { Set("background", value); } }
        public IColor BackColor { get { return GetAs<IColor>("back-color"); } set { Set("back-color", value); } }
        public IColor ForeColor { get { return GetAs<IColor>("fore-color"); } set { Set("fore-color", value); } }
        public GradientStyle BackGradient { get { return GetAs<GradientStyle>("back-gradient"); } set { Set("back-gradient", value); } }
        public GradientStyle ForeGradient { get { return GetAs<GradientStyle>("fore-gradient"); } set { Set("fore-gradient", value); } }
        /// <summary>The background image; an empty ImageStyle when none is set.</summary>
        public ImageStyle BackImage { get { return GetAs<ImageStyle>("backimage") ?? new ImageStyle(); } set { Set("backimage", value); } }
        public string BackImageName { get { return BackImage != null ? BackImage.Name : null; } set { BackImage = new ImageStyle(value); } }
        public Scalar2 BackImagePosition { get { return Rule("backimage-position", Scalar2.Zero); } set { Set("backimage-position", value); } }
        public Border Border { get { return GetAs<Border>("border"); } set { Set("border", value); } }
        public BorderEdge BorderBottom { get { return GetAs<BorderEdge>("border-bottom"); } set { Set("border-bottom", value); } }
    }

    /// <summary>A style's text settings as the renderer would use them.</summary>
    public class TextInfo
    {
        private readonly Style style;

        internal TextInfo(Style style) { this.style = style; }

        public SpriteFont SFont
        {
            get
            {
                FontDescriptor font = style.Font;
                if (font != null && font.Name != null && Xel.Assets != null)
                    return Xel.Assets.Fonts[font.Name, style.FontSize, style.FontStyle];
                return GUIManager.DefaultFont;
            }
        }
    }

    /// <summary>One value for each axis.</summary>
    public class Pair<T>
    {
        public Pair(T both) : this(both, both) { }
        public Pair(T x, T y) { X = x; Y = y; }
        public T X { get; private set; }
        public T Y { get; private set; }
    }

    public enum HorizontalAlign { Left, Center, Right }

    public enum VerticalAlign { Top, Middle, Bottom, Center = Middle, Below }

    public enum OverflowMode { Visible, Hidden, Scroll, Auto, AsNeeded = Auto }

    /// <summary>How a control is placed: against its parent, or on its own.</summary>
    public enum LayoutMode { Normal, Custom, Independent, NoParent, Skewed }

    public class TextShadow
    {
        public TextShadow(float x, float y, IColor color) { Offset = new Vector2(x, y); Color = color; }
        public Vector2 Offset { get; private set; }
        public IColor Color { get; private set; }
    }

    public class Border
    {
        public Border(int width, IColor color) { Width = width; Color = color; }

        public static Border None { get { return new Border(0, (IColor)HSL.Transparent); } }

        public int Width { get; private set; }
        public IColor Color { get; private set; }
    }

    public class FontDescriptor
    {
        public FontDescriptor(string name, int size, FontStyle style) { Name = name; Size = size; Style = style; }
        public string Name { get; private set; }
        public int Size { get; private set; }
        public FontStyle Style { get; private set; }
    }

    /// <summary>Names of style rules the engine reads.</summary>
    public static class StyleNames
    {
        public const string DRAW_EDITOR_OVERLAYS = "draw-editor-overlays";
    }
}
