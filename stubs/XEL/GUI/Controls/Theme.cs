// Stand-in for XEL's GUI theme and style values (the engine library XEL can't be had): style
// definitions (selectors with a style) that cascade onto the controls they match, and the plain
// value objects styles hold (fills, gradients, images, border edges).
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XEL.GUI.Controls
{
    public class Theme
    {
        public Theme() { Definitions = new List<StyleDefinition>(); }

        /// <summary>The definitions in the order added; later ones override earlier ones.</summary>
        public List<StyleDefinition> Definitions { get; private set; }

        public void Add(params StyleDefinition[] definitions) { Definitions.AddRange(definitions); }
    }

    public class StyleDefinition
    {
        public StyleDefinition(ControlSelector selector, Style style) : this(style, selector) { }

        public StyleDefinition(Style style, params ControlSelector[] selectors)
        {
            Style = style;
            Selectors = new List<ControlSelector>(selectors);
        }

        public Style Style { get; private set; }
        public List<ControlSelector> Selectors { get; private set; }

        internal bool Matches(Control c)
        {
            foreach (ControlSelector s in Selectors)
            {
                if (s.Matches(c)) return true;
            }
            return false;
        }
    }

    public enum SelectionMode { None, Single, Multiple, Start }

    public class FillStyle
    {
        public FillStyle(IColor color) { Color = color; }
        public IColor Color { get; private set; }
    }

    public enum GradientType { Linear, Radial }

    public class Gradient
    {
        public Gradient(IColor color, float amount) { Color = color; Amount = amount; }
        public IColor Color { get; private set; }
        public float Amount { get; private set; }
    }

    public class GradientStyle
    {
        public GradientStyle(Gradient gradient, int angle, GradientType type) { Gradient = gradient; Angle = angle; Type = type; }
        public Gradient Gradient { get; private set; }
        public int Angle { get; private set; }
        public GradientType Type { get; private set; }
    }

    /// <summary>A background image: a sprite by name or a texture, placed and sized in the control.</summary>
    public class ImageStyle
    {
        public ImageStyle() { }
        public ImageStyle(string name) { Name = name; }

        public ImageStyle(string name, Scalar2 position, Scalar2 size, IColor color)
        {
            Name = name; Position = position; Size = size; Color = color;
        }

        public ImageStyle(Texture2D texture, Scalar2 position, Vector2 size)
        {
            Texture = texture; Position = position; Size = size;
        }

        public string Name { get; private set; }
        public Texture2D Texture { get; private set; }
        public Scalar2 Position { get; private set; }
        public Scalar2 Size { get; private set; }
        public IColor Color { get; private set; }
    }

    /// <summary>One edge of a border.</summary>
    public class BorderEdge
    {
        public BorderEdge(int width, IColor color) { Width = width; Color = color; }
        public int Width { get; private set; }
        public IColor Color { get; private set; }
    }
}
