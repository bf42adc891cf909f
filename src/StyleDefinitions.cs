/*
 * Builds the GUI look as style definitions registered on a GUIManager's Theme. Shared colors live
 * in static readonly fields and are reused by several definitions, some through derived variants
 * made with Fade or Saturate. ApplyTheme calls LoadStyles, which adds the base batch and then the
 * layout batch. Each of those two methods reads gui.Theme and hands all of its definitions to a
 * single Theme.Add call. No state is kept between calls, so every call registers the full set
 * again on the Theme the manager holds at that moment.
 */
using br=Yargis.ByteReplace;
using XEL;
using XEL.GUI;

using XEL.GUI.Controls;

/// <summary>
/// Holds no mutable state. The color fields are set once during type initialization and are only
/// read afterwards, by AddBaseStyles.
/// </summary>
internal static class StyleDefinitions
{
    /// <summary>
    /// Built as hue 220, saturation 0.4 and lightness 0.3, plus a fourth argument of 0.8 that the
    /// three-argument form used for FrameBorderColor leaves out. It is shared by selector
    /// 1083389664 and the draggable selector 1083389113 in AddBaseStyles.
    /// </summary>
    public static readonly HSL WindowBackColor = new HSL(220f, 0.4f, 0.3f, 0.8f);
    /// <summary>
    /// Used only by the title bar group definition, which pairs it with FrameBorderColor for that
    /// bar's 2-unit bottom edge.
    /// </summary>
    public static readonly HSL TitleBarBackColor = new HSL(235f, 0.55f, 0.45f, 0.8f);
    /// <summary>
    /// Typed as IColor though built from HSL. It feeds the title bar's bottom edge and the 3-unit
    /// border of the draggable selector. Several other definitions write HSL(40f, 0.5f, 0.8f)
    /// inline, so editing this field does not change them.
    /// </summary>
    public static readonly IColor FrameBorderColor = new HSL(40f, 0.5f, 0.8f);
    /// <summary>
    /// Derived at initialization: Cyan is desaturated by 0.2 and then lightened by 0.2. Selectors
    /// 1083389267 and 1083389416 read this field, the latter through Fade(0.11f). The 1083389030
    /// definition repeats the same chain inline and would not follow an edit here.
    /// </summary>
    public static readonly IColor ButtonBorderColor = HSL.Cyan.Saturate(-0.2f).Lighten(0.2f);
    /// <summary>
    /// Base fill for selectors 1083389267 and 1083389030. Selectors 1083389377 and 1083389004 reuse
    /// it after Saturate(-0.2f).Fade(-0.3f), and 1083389416 after Fade(0.5f), so those variants
    /// track any change to this value.
    /// </summary>
    public static readonly IColor ButtonBackColor = new HSL(210f, 0.8f, 0.4f, 0.8f);
    /// <summary>
    /// Applied to 1083389224, to 1083389333, and to the shared definition covering 1083388938 and
    /// 1083388976. Each of these also sets black text with a white shadow, except 1083389333, which
    /// sets only the fill.
    /// </summary>
    public static readonly IColor ButtonHoverColor = new HSL(38f, 0.8f, 0.6f, 0.8f);
    /// <summary>
    /// Applied to 1083389404 and 1083389148 together with black text and a white shadow, and alone
    /// to 1083389352.
    /// </summary>
    public static readonly IColor ButtonActiveColor = new HSL(22f, 0.8f, 0.5f, 0.8f);
    /// <summary>
    /// Public entry point that only forwards to LoadStyles, so both calls produce the same set of
    /// definitions.
    /// </summary>
    public static void ApplyTheme(GUIManager gui)
    {
        LoadStyles(gui);
    }
    /// <summary>
    /// Calling this more than once, or after ApplyTheme, adds every definition again. How repeated
    /// definitions interact is decided by Theme.
    /// </summary>
    public static void LoadStyles(GUIManager gui)
    {
        // The base batch goes in first and the layout batch second. Keep this order, since it
        // fixes the order in which definitions reach the Theme.
        AddBaseStyles(gui);
        AddLayoutStyles(gui);
    }
    /// <summary>
    /// Adds three positioned definitions that set only Location, Size and TextValue, with no colors
    /// or fonts.
    /// </summary>
    public static void AddLayoutStyles(GUIManager gui)
    {
        // Read on each call, so the definitions go to whichever Theme gui holds right now.
        Theme theme = gui.Theme;
        // The first two definitions share origin (0, 0) and size 130x30 under different selectors
        // and texts. The third sits at x 140, which is 0 plus the 130 width plus a 10-unit gap. At
        // 30x30 it lies beside a 130-wide control without overlapping it.
        theme.Add(new StyleDefinition((ControlSelector)br.vc(1083390015), new Style
        {
            Location = new Scalar2(0, 0),
            Size = new Scalar2(130, 30),
            TextValue = br.vc(1083389991)
        }), new StyleDefinition((ControlSelector)br.vc(1083390167), new Style
        {
            Location = new Scalar2(0, 0),
            Size = new Scalar2(130, 30),
            TextValue = br.vc(1083390202)
        }), new StyleDefinition((ControlSelector)br.vc(1083390193), new Style
        {
            Location = new Scalar2(140, 0),
            Size = new Scalar2(30, 30),
            TextValue = br.vc(1083390180)
        }));
    }
    /// <summary>
    /// Adds the general look, including the slider track and grip parts and the window exit button,
    /// title bar and container parts. StyleDefinition is called in two shapes: selector first with
    /// one Style, or Style first followed by several selectors that all receive that same Style.
    /// </summary>
    public static void AddBaseStyles(GUIManager gui)
    {
        // Captured once so that the single Add call below receives every definition in source
        // order.
        Theme theme = gui.Theme;
        // The first entry, under an empty selector, sets visible, enabled, a bold size-36 font,
        // white text with a (1, 1) black shadow, and right and top alignment. Selectors
        // 1083390108, 1083390080, 1083390113, 1083389261, 1083389606 and 1083389267 each get their
        // own Style plus the shared size-18 regular font entry. Selector 1083389579 gets a
        // transparent, borderless entry and then one setting zero padding. Offsets are paired with
        // sizes: grip Y Scalar(0.5f, -13) with Height 26, and exit button X Scalar(1f, -26) with
        // Size 26.
        theme.Add(new StyleDefinition((ControlSelector)string.Empty, new Style
        {
            Visible = true,
            Enabled = true,
            Font = new FontDescriptor(br.vc(1083378162), 36, FontStyle.Bold),
            TextColor = HSL.White,
            TextShadow = new TextShadow(1f, 1f, HSL.Black),
            TextAlign = HorizontalAlign.Right,
            TextAlignVert = VerticalAlign.Top
        }), new StyleDefinition((ControlSelector)br.vc(1083390108), new Style
        {
            Background = new FillStyle(new HSL(220f, 0.2f, 0.2f)),
            Border = new Border(2, new HSL(40f, 0.2f, 0.8f)),
            TextColor = HSL.White,
            TextShadow = new TextShadow(1f, 1f, HSL.Black),
            TextAlignVert = VerticalAlign.Middle,
            TextAlign = HorizontalAlign.Left
        }), new StyleDefinition((ControlSelector)br.vc(1083390080), new Style
        {
            Background = new FillStyle(new HSL(200f, 0.2f, 0.2f)),
            Border = new Border(2, new HSL(40f, 0.5f, 0.8f)),
            OverflowY = OverflowMode.Auto,
            OverflowX = OverflowMode.Auto
        }), new StyleDefinition((ControlSelector)br.vc(1083390128), new Style
        {
            MouseThrough = true
        }), new StyleDefinition((ControlSelector)br.vc(1083390113), new Style
        {
            Border = new Border(0, new HSL(40f, 0.2f, 0.8f)),
            BorderBottom = new BorderEdge(1, new HSL(40f, 0.2f, 0.8f)),
            BackColor = HSL.Transparent,
            TextColor = HSL.White,
            TextShadow = new TextShadow(1f, 1f, HSL.Black),
            TextAlignVert = VerticalAlign.Middle,
            TextAlign = HorizontalAlign.Left
        }), new StyleDefinition((ControlSelector)br.vc(1083389777), new Style
        {
            BackColor = HSL.Orange.Average(HSL.Transparent),
            TextColor = HSL.Black,
            TextShadowColor = HSL.White
        }), new StyleDefinition((ControlSelector)br.vc(1083389816), new Style
        {
            BackColor = HSL.Cyan.Average(HSL.Transparent),
            TextColor = HSL.Black,
            TextShadowColor = HSL.White
        }), new StyleDefinition((ControlSelector)br.vc(1083389794), new Style
        {
            BackColor = HSL.SpringGreen.Average(HSL.Transparent).Lighten(-0.15f),
            TextColor = HSL.Black,
            TextShadowColor = HSL.White
        }), new StyleDefinition((ControlSelector)br.vc(1083389717), new Style
        {
            BackColor = HSL.Cyan.Average(HSL.Transparent)
        }), new StyleDefinition((ControlSelector)br.vc(1083389745), new Style
        {
            BackColor = HSL.Orange.Average(HSL.Transparent).Average(HSL.Orange)
        }), new StyleDefinition((ControlSelector)br.vc(1083389908), new Style
        {
            BackColor = HSL.Cyan.Average(HSL.Transparent).Average(HSL.Cyan)
        }), new StyleDefinition((ControlSelector)br.vc(1083389930), new Style
        {
            BackColor = HSL.SpringGreen.Average(HSL.Transparent).Average(HSL.SpringGreen).Lighten(-0.15f)
        }), new StyleDefinition((ControlSelector)br.vc(1083389833), new Style
        {
            BackColor = HSL.Transparent
        }), new StyleDefinition((ControlSelector)br.vc(1083389872), new Style
        {
            BackColor = HSL.Transparent
        }), new StyleDefinition((ControlSelector)br.vc(1083389522), new Style
        {
            BackColor = HSL.Transparent
        }), new StyleDefinition((ControlSelector)br.vc(1083389567), new Style
        {
            BackColor = HSL.Transparent
        }), new StyleDefinition((ControlSelector)br.vc(1083389465), new Style
        {
            Height = 30
        }), new StyleDefinition((ControlSelector)(br.vc(1083380667) + Slider.TRACK_GROUP + br.vc(1083389448)), new Style
        {
            Background = HSL.Blue.Lighten(-0.2f).ToHSL(),
            Border = new Border(1, HSL.Cyan.Lighten(0.3f)),
            Height = 3,
            Width = new Scalar(1, -6),
            X = 3,
            Y = new Scalar(0.5f, -2)
        }), new StyleDefinition((ControlSelector)(br.vc(1083389496) + Slider.GRIP_GROUP + br.vc(1083389448)), new Style
        {
            BackImage = new ImageStyle(br.vc(1083389493), Scalar2.Zero, new Scalar2(32, 26), HSL.White),
            Height = 26,
            Width = 32,
            X = 3,
            Y = new Scalar(0.5f, -13)
        }), new StyleDefinition(new Style
        {
            Background = HSL.Blue.Lighten(-0.2f).ToHSL(),
            Border = new Border(1, HSL.Cyan.Lighten(0.3f))
        }, (ControlSelector)(br.vc(1083380667) + Slider.TRACK_GROUP + br.vc(1083389657)),
            (ControlSelector)(br.vc(1083380667) + Slider.TRACK_GROUP + br.vc(1083389641))), new StyleDefinition(new Style
        {
            BackImage = new ImageStyle(br.vc(1083389692), Scalar2.Zero, new Scalar2(26, 32), HSL.White),
            Height = 32,
            Width = 26,
            X = new Scalar(0.5f, -13),
            Y = 0
        }, (ControlSelector)(br.vc(1083389496) + Slider.GRIP_GROUP + br.vc(1083389657)),
            (ControlSelector)(br.vc(1083389496) + Slider.GRIP_GROUP + br.vc(1083389641))), new StyleDefinition((ControlSelector)br.vc(1083389664), new Style
        {
            Font = new FontDescriptor(br.vc(1083378162), 24, FontStyle.Bold),
            TextAlign = HorizontalAlign.Left,
            BackColor = WindowBackColor,
            Border = new Border(2, new HSL(40f, 0.5f, 0.8f)),
            TextColor = HSL.White,
            TextShadow = new TextShadow(1f, 1f, HSL.Black),
            Padding = new Scalar4(10)
        }), new StyleDefinition(new Style
        {
            Background = HSL.Transparent,
            Border = Border.None,
            TextColor = HSL.White
        }, (ControlSelector)br.vc(1083389579), (ControlSelector)(br.vc(1083389620) + Window.CONTAINER_GROUP)), new StyleDefinition(new Style
        {
            Padding = Scalar4.Zero
        }, (ControlSelector)br.vc(1083389579)), new StyleDefinition(new Style
        {
            Font = new FontDescriptor(br.vc(1083378162), 18, FontStyle.Regular),
            TextColor = HSL.White,
            TextShadow = new TextShadow(1f, 1f, HSL.Black)
        }, (ControlSelector)br.vc(1083389606), (ControlSelector)br.vc(1083389267), (ControlSelector)br.vc(1083390108),
            (ControlSelector)br.vc(1083390080), (ControlSelector)br.vc(1083390113), (ControlSelector)br.vc(1083389261)), new StyleDefinition((ControlSelector)br.vc(1083389261), new Style
        {
            Focusable = true,
            TextWrap = false,
            Background = new FillStyle(new HSL(200f, 0.2f, 0.2f)),
            Border = new Border(2, new HSL(40f, 0.5f, 0.8f)),
            TextAlign = HorizontalAlign.Left,
            TextAlignVert = VerticalAlign.Middle,
            TextColor = HSL.White,
            TextShadow = new TextShadow(1f, 1f, HSL.Black)
        }), new StyleDefinition((ControlSelector)br.vc(1083389308), new Style
        {
            BackImage = new ImageStyle(br.vc(1083389292), new Scalar2(2, 2), new Scalar2(26, 26), HSL.White),
            Size = 30f
        }), new StyleDefinition((ControlSelector)br.vc(1083389201), new Style
        {
            BackImage = new ImageStyle(br.vc(1083389241), new Scalar2(2, 2), new Scalar2(26, 26), HSL.White)
        }), new StyleDefinition((ControlSelector)br.vc(1083389606), new Style
        {
            TextAlign = HorizontalAlign.Left,
            TextAlignVert = VerticalAlign.Middle,
            TextColor = HSL.White,
            TextShadow = new TextShadow(1f, 1f, HSL.Black)
        }), new StyleDefinition((ControlSelector)br.vc(1083389267), new Style
        {
            Border = new Border(2, ButtonBorderColor),
            TextAlign = HorizontalAlign.Center,
            TextAlignVert = VerticalAlign.Middle,
            TextColor = HSL.White,
            TextShadow = new TextShadow(1f, 1f, HSL.Black),
            TextShadowColor = HSL.Black,
            BackColor = ButtonBackColor
        }), new StyleDefinition((ControlSelector)br.vc(1083389224), new Style
        {
            BackColor = ButtonHoverColor,
            TextColor = HSL.Black,
            TextShadowColor = HSL.White
        }), new StyleDefinition((ControlSelector)br.vc(1083389404), new Style
        {
            BackColor = ButtonActiveColor,
            TextColor = HSL.Black,
            TextShadowColor = HSL.White
        }), new StyleDefinition((ControlSelector)br.vc(1083389377), new Style
        {
            BackColor = ButtonBackColor.Saturate(-0.2f).Fade(-0.3f),
            TextColor = HSL.Black.Fade(-0.3f),
            TextShadowColor = HSL.White.Fade(-0.3f)
        }), new StyleDefinition((ControlSelector)br.vc(1083389416), new Style
        {
            Border = new Border(2, ButtonBorderColor.Fade(0.11f)),
            BackColor = ButtonBackColor.Fade(0.5f)
        }), new StyleDefinition((ControlSelector)br.vc(1083389333), new Style
        {
            BackColor = ButtonHoverColor
        }), new StyleDefinition((ControlSelector)br.vc(1083389352), new Style
        {
            BackColor = ButtonActiveColor
        }), new StyleDefinition((ControlSelector)br.vc(1083389004), new Style
        {
            BackColor = ButtonBackColor.Saturate(-0.2f).Fade(-0.3f)
        }), new StyleDefinition((ControlSelector)br.vc(1083389030), new Style
        {
            Border = new Border(2, HSL.Cyan.Saturate(-0.2f).Lighten(0.2f)),
            TextAlign = HorizontalAlign.Center,
            TextAlignVert = VerticalAlign.Middle,
            TextColor = HSL.White,
            TextShadow = new TextShadow(1f, 1f, HSL.Black),
            TextShadowColor = HSL.Black,
            BackColor = ButtonBackColor
        }), new StyleDefinition(new Style
        {
            BackColor = ButtonHoverColor,
            TextColor = HSL.Black,
            TextShadowColor = HSL.White
        }, (ControlSelector)br.vc(1083388938), (ControlSelector)br.vc(1083388976)), new StyleDefinition((ControlSelector)br.vc(1083389148), new Style
        {
            BackColor = ButtonActiveColor,
            TextColor = HSL.Black,
            TextShadowColor = HSL.White
        }), new StyleDefinition((ControlSelector)(br.vc(1083381792) + Window.EXIT_BUTTON_ID + br.vc(1083389179)), new Style
        {
            Font = new FontDescriptor(br.vc(1083378162), 24, FontStyle.Bold),
            TextAlign = HorizontalAlign.Center,
            TextValue = br.vc(1083389162),
            BackColor = HSL.Red.Saturate(-0.3f).Lighten(-0.1f),
            TextColor = HSL.White,
            TextShadow = new TextShadow(1f, 1f, HSL.Black),
            Border = new Border(2, HSL.Red.Lighten(0.1f).Saturate(-0.1f)),
            Size = 26f,
            X = new Scalar(1f, -26),
            Y = 0
        }), new StyleDefinition(new Style
        {
            BackColor = HSL.Red.Saturate(-0.1f).Lighten(0.1f),
            TextColor = HSL.Black,
            TextShadow = new TextShadow(1f, 1f, HSL.White),
            Border = new Border(2, HSL.Red.Lighten(-0.1f).Saturate(-0.1f))
        }, (ControlSelector)(br.vc(1083381792) + Window.EXIT_BUTTON_ID + br.vc(1083389154)),
            (ControlSelector)(br.vc(1083381792) + Window.EXIT_BUTTON_ID + br.vc(1083389079))), new StyleDefinition((ControlSelector)(br.vc(1083380667) + Window.TITLE_BAR_GROUP + br.vc(1083389179)), new Style
        {
            Font = new FontDescriptor(br.vc(1083378162), 24, FontStyle.Bold),
            TextAlign = HorizontalAlign.Left,
            BackColor = TitleBarBackColor,
            TextColor = HSL.White,
            TextShadow = new TextShadow(1f, 1f, HSL.Black),
            Border = Border.None,
            BorderBottom = new BorderEdge(2, FrameBorderColor),
            Padding = new Scalar4(3),
            Height = 34
        }), new StyleDefinition((ControlSelector)br.vc(1083389113), new Style
        {
            Draggable = true,
            DragMove = true,
            BackColor = WindowBackColor,
            Border = new Border(3, FrameBorderColor)
        }));
    }
}
