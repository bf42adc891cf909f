// Stand-in for XEL's font manager (the engine library XEL can't be had): looks fonts up by name, size
// and style among the fonts the game loaded, loading a missing one through the content manager.
using System.Collections;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace XEL.IO
{
    public class FontManager : IEnumerable<KeyValuePair<string, SpriteFont>>
    {
        private readonly Dictionary<string, SpriteFont> fonts;

        /// <summary>Takes the loaded fonts, keyed by their path under the fonts folder (e.g. "Arial 14").</summary>
        public FontManager(Dictionary<string, SpriteFont> fonts)
        {
            this.fonts = fonts;
        }

        public int Count { get { return this.fonts.Count; } }

        /// <summary>
        /// The font for a name (with or without the leading "fonts/"), a size and a style. Keys tried:
        /// "name size style", "name size", "namesize", "name"; when none is loaded, "fonts/name size style"
        /// is loaded through Xel.Assets and kept.
        /// </summary>
        public SpriteFont this[string name, int size, FontStyle style]
        {
            get
            {
                string bare = name.StartsWith("fonts/") ? name.Substring("fonts/".Length) : name;
                string full = bare + " " + size + " " + style;
                SpriteFont font;
                foreach (string key in new[] { full, bare + " " + size, bare + size, bare })
                {
                    if (this.fonts.TryGetValue(key, out font))
                    {
                        return font;
                    }
                }
                font = Xel.Assets.Load<SpriteFont>("fonts/" + full);
                this.fonts[full] = font;
                return font;
            }
        }

        public SpriteFont this[XEL.GUI.FontDescriptor font]
        {
            get { return this[font.Name, font.Size, font.Style]; }
        }

        public IEnumerator<KeyValuePair<string, SpriteFont>> GetEnumerator()
        {
            return this.fonts.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
