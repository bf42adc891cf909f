// Stand-in for XEL's GUI painting layers (the engine library XEL can't be had): text measuring for
// real (word wrap with the font's sizes), and layer and cache objects that keep state and draw nothing.
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XEL.GUI.Layers
{
    /// <summary>One layer of a control's painting.</summary>
    public class RenderLayer
    {
    }

    /// <summary>A layer painted once into a cache and reused while the cache is active.</summary>
    public class CachedLayer : RenderLayer
    {
        public CachedLayer() { Cache = new LayerCache(); }
        public LayerCache Cache { get; private set; }
    }

    public class LayerCache
    {
        public bool Active { get; set; }
    }

    /// <summary>A texture a panel paints into and then draws from.</summary>
    public class PaintingCache : IDisposable
    {
        public RenderTarget2D Target { get; set; }
        public RenderTarget2D Texture { get { return Target; } set { Target = value; } }
        public bool NeedsPaint { get; set; }
        public bool IsValid { get { return Target != null; } }

        public void Draw(ScalarRectangle rect) { }

        public void Dispose()
        {
            if (Target != null) Target.Dispose();
            Target = null;
        }
    }

    public static class TextLayer
    {
        /// <summary>Width of a character and height of a line when no font is loaded.</summary>
        private const float FallbackCharWidth = 8, FallbackLineHeight = 16;

        private static Vector2 MeasureLine(SpriteFont font, string line)
        {
            if (font != null) return font.MeasureString(line);
            return new Vector2(line.Length * FallbackCharWidth, FallbackLineHeight);
        }

        /// <summary>The size of a text, wrapped at a width when wrap is set, times a scale.</summary>
        public static Vector2 Measure(SpriteFont font, string text, bool wrap, float width, float scale = 1f)
        {
            text = text ?? string.Empty;
            float lineHeight = MeasureLine(font, "W").Y;
            float maxWidth = 0, height = 0;
            foreach (string paragraph in text.Replace("\r", "").Split('\n'))
            {
                string line = string.Empty;
                foreach (string word in paragraph.Split(' '))
                {
                    string tryLine = line.Length == 0 ? word : line + " " + word;
                    if (wrap && line.Length > 0 && MeasureLine(font, tryLine).X * scale > width)
                    {
                        maxWidth = Math.Max(maxWidth, MeasureLine(font, line).X);
                        height += lineHeight;
                        line = word;
                    }
                    else
                    {
                        line = tryLine;
                    }
                }
                maxWidth = Math.Max(maxWidth, MeasureLine(font, line).X);
                height += lineHeight;
            }
            return new Vector2(maxWidth, height) * scale;
        }

        /// <summary>Draws a text in a rectangle: the stand-in renderer draws nothing.</summary>
        public static void DrawText(SpriteFont font, string text, IColor color, Rectangle rect, HorizontalAlign align,
            VerticalAlign alignVert, bool wrap, TextShadow shadow, float scale)
        {
        }
    }
}
