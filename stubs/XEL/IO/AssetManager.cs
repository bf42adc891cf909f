// Stand-in for XEL's asset manager (the engine library XEL can't be had): loads assets by name through
// XNA's ContentManager and keeps the game's named fonts, models and sprites.
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace XEL.IO
{
    public class AssetManager
    {
        public AssetManager(ContentManager content)
        {
            this.Content = content;
            this.Fonts = new FontManager(new Dictionary<string, SpriteFont>());
            this.Models = new Dictionary<string, Model>();
            this.Sprites = new Dictionary<string, Texture2D>();
        }

        public ContentManager Content { get; private set; }

        public FontManager Fonts { get; set; }

        public Dictionary<string, Model> Models { get; set; }

        public Dictionary<string, Texture2D> Sprites { get; set; }

        /// <summary>Loads (once) the asset of the given name from the content folder.</summary>
        public T Load<T>(string assetName)
        {
            return this.Content.Load<T>(assetName);
        }
    }
}
