// Stand-in for XEL's texture source (the engine library XEL can't be had): a texture given directly or
// by asset name (looked up among the loaded sprites, else loaded through the content manager on first use).
using Microsoft.Xna.Framework.Graphics;

namespace XEL.Graphics
{
    public class TextureSource
    {
        private Texture2D texture;

        public TextureSource(Texture2D texture)
        {
            this.texture = texture;
        }

        public TextureSource(string assetName)
        {
            AssetName = assetName;
        }

        /// <summary>The asset the texture comes from, or null for a texture given directly.</summary>
        public string AssetName { get; private set; }

        public Texture2D Texture
        {
            get
            {
                if (texture == null && AssetName != null)
                {
                    if (!Xel.Assets.Sprites.TryGetValue(AssetName, out texture))
                    {
                        texture = Xel.Assets.Load<Texture2D>(AssetName);
                    }
                }
                return texture;
            }
            set { texture = value; }
        }

        /// <summary>The engine's 1x1 white pixel.</summary>
        public static TextureSource FromBlankPixel()
        {
            return new TextureSource(Xel.Graphics.BlankPixel);
        }

        public static implicit operator TextureSource(string assetName)
        {
            return new TextureSource(assetName);
        }
    }
}
