// Stand-in for XNA's SpriteBatch, SpriteFont, SpriteSortMode and SpriteEffects (Microsoft.Xna.Framework.Graphics): sprite calls draw nothing; fonts measure with a fixed glyph size.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum SpriteSortMode { Deferred, Immediate, Texture, BackToFront, FrontToBack }

    [Flags]
    public enum SpriteEffects { None = 0, FlipHorizontally = 1, FlipVertically = 2 }

    /// <summary>Begin, Draw, DrawString and End are accepted and draw nothing.</summary>
    public class SpriteBatch : GraphicsResource
    {
        public SpriteBatch(GraphicsDevice graphicsDevice)
        {
            GraphicsDevice = graphicsDevice;
        }

        public void Begin() { }
        public void Begin(SpriteSortMode sortMode, BlendState blendState) { }
        public void Begin(SpriteSortMode sortMode, BlendState blendState, SamplerState samplerState, DepthStencilState depthStencilState, RasterizerState rasterizerState, Effect effect) { }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color) { }
        public void Draw(Texture2D texture, Vector2 position, Color color) { }
        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth) { }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color) { }

        public void End() { }
    }

    /// <summary>
    /// A font of printable ASCII whose glyphs are all GlyphWidth wide; MeasureString gives the
    /// widest line times that width (plus Spacing between glyphs) and LineSpacing per line.
    /// </summary>
    public sealed class SpriteFont
    {
        public const int GlyphWidth = 10;

        static readonly ReadOnlyCollection<char> printable = MakeCharacters();

        internal SpriteFont()
        {
            LineSpacing = 20;
        }

        static ReadOnlyCollection<char> MakeCharacters()
        {
            List<char> chars = new List<char>();
            for (char c = ' '; c <= '~'; c++) chars.Add(c);
            return new ReadOnlyCollection<char>(chars);
        }

        public ReadOnlyCollection<char> Characters { get { return printable; } }
        public char? DefaultCharacter { get; set; }
        public int LineSpacing { get; set; }
        public float Spacing { get; set; }

        public Vector2 MeasureString(string text)
        {
            if (text == null) throw new ArgumentNullException("text");
            int widest = 0, lines = 1, current = 0;
            foreach (char c in text)
            {
                if (c == '\r') continue;
                if (c == '\n')
                {
                    lines++;
                    current = 0;
                    continue;
                }
                current++;
                widest = Math.Max(widest, current);
            }
            float width = widest * GlyphWidth + Math.Max(0, widest - 1) * Spacing;
            return new Vector2(width, lines * LineSpacing);
        }
    }
}
