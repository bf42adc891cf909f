// Stand-in for XEL's texture source (the engine library XEL can't be had): where a control or blip takes its texture from.
using Microsoft.Xna.Framework.Graphics;

namespace XEL.Graphics
{
    public class TextureSource
    {
        public TextureSource(Texture2D texture)
        {
            Texture = texture;
        }

        public Texture2D Texture { get; set; }

        /// <summary>The engine's 1x1 white pixel.</summary>
        public static TextureSource FromBlankPixel()
        {
            return new TextureSource(Xel.Graphics.BlankPixel);
        }
    }
}
